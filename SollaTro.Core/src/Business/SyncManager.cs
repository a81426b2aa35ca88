/*
 * Forwards sync job, storage and history requests to a SyncService created by the manager. Each
 * method replaces the request's CancellationTokenSource with a new one and returns the service's
 * ExecutionResult without change. History updates come in three forms (general, status and size),
 * and change detection has an add and a get call. The manager keeps nothing between these calls,
 * so any link between them rests on the request contents and the service.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Threading;

namespace SollaTro.Core.Business
{
    public class SyncManager : ISyncManager
    {
        private ISyncService syncService;
        public SyncManager()
        {
            syncService = new SyncService();
        }
        public ExecutionResult GetJobSync(GetJobSyncRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return syncService.GetJobSync(request);
        }
        /// <summary>
        /// GetStorageX and SearchStorageX take different request types and reach different service
        /// methods; neither narrows or merges results here.
        /// </summary>
        public ExecutionResult GetStorageX(GetStorageXRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return syncService.GetStorageX(request);
        }
        public ExecutionResult SearchStorageX(SearchStorageXRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return syncService.SearchStorageX(request);
        }
        public ExecutionResult UpdateHistory(UpdateHistoryRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return syncService.UpdateHistory(request);
        }
        public ExecutionResult UpdateStatusHistory(UpdateStatusHistoryRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return syncService.UpdateStatusHistory(request);
        }
        public ExecutionResult UpdateSizeHistory(UpdateSizeHistoryRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return syncService.UpdateSizeHistory(request);
        }
        /// <summary>
        /// Takes an UpdateStorageUsedRequest. The method name and request type differ, but the
        /// service method keeps the UpdateStorageZ name.
        /// </summary>
        public ExecutionResult UpdateStorageZ(UpdateStorageUsedRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return syncService.UpdateStorageZ(request);
        }
        /// <summary>
        /// No deduplication happens here; a repeated item reaches the service as sent.
        /// </summary>
        public ExecutionResult AddDetectChangeItem(AddDetectChangeItemRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return syncService.AddDetectChangeItem(request);
        }
        public ExecutionResult GetDetectChangeItem(GetDetectChangeItemRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return syncService.GetDetectChangeItem(request);
        }
    }
}
