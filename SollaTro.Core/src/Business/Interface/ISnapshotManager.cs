/*
 * Contract for machine snapshots: listing them, checking the creation conditions, and creating,
 * updating, removing and restoring a snapshot. Each call takes its own request type and returns an
 * ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface ISnapshotManager
{
    ExecutionResult GetSnapshotList(SnapshotListRequest request);
    ExecutionResult CheckConditionalCreate(SnapshotCheckConditionalCreateRequest request);
    ExecutionResult CreateSnapshot(SnapshotCreateRequest request);
    ExecutionResult UpdateSnapshot(SnapshotUpdateRequest request);
    ExecutionResult RemoveSnapshot(SnapshotRemoveRequest request);
    ExecutionResult RestoreSnapshot(SnapshotRestoreRequest request);
}
