/*
 * Snapshot operations returning ExecutionResult: listing, a conditional-create check, then create,
 * update, remove and restore, each with its own request type; the interface does not itself
 * require the check before CreateSnapshot.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface ISnapshotService
{
    ExecutionResult GetSnapshotList(SnapshotListRequest request);
    ExecutionResult CheckConditionalCreate(SnapshotCheckConditionalCreateRequest request);
    ExecutionResult CreateSnapshot(SnapshotCreateRequest request);
    ExecutionResult UpdateSnapshot(SnapshotUpdateRequest request);
    ExecutionResult RemoveSnapshot(SnapshotRemoveRequest request);
    ExecutionResult RestoreSnapshot(SnapshotRestoreRequest request);
}
