/*
 * Handles snapshot listing, the create-precondition check, creation, update, removal and restore
 * by forwarding each request to a SnapshotService built in the constructor. Each method first
 * attaches a fresh CancellationTokenSource to its request and returns the service result
 * unchanged.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Threading;

namespace SollaTro.Core.Business
{
    public class SnapshotManager : ISnapshotManager
    {
        private ISnapshotService snapshotService;
        public SnapshotManager()
        {
            snapshotService = new SnapshotService();
        }
        public ExecutionResult GetSnapshotList(SnapshotListRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return snapshotService.GetSnapshotList(request);
        }
        /// <summary>
        /// A separate call: CreateSnapshot here does not run it first, so a caller wanting the
        /// check must call it before creating.
        /// </summary>
        public ExecutionResult CheckConditionalCreate(SnapshotCheckConditionalCreateRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return snapshotService.CheckConditionalCreate(request);
        }
        public ExecutionResult CreateSnapshot(SnapshotCreateRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return snapshotService.CreateSnapshot(request);
        }
        public ExecutionResult UpdateSnapshot(SnapshotUpdateRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return snapshotService.UpdateSnapshot(request);
        }
        public ExecutionResult RemoveSnapshot(SnapshotRemoveRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return snapshotService.RemoveSnapshot(request);
        }
        /// <summary>
        /// Restore and remove go straight to the service; the manager does not confirm or lock the
        /// snapshot in between.
        /// </summary>
        public ExecutionResult RestoreSnapshot(SnapshotRestoreRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return snapshotService.RestoreSnapshot(request);
        }
    }
}
