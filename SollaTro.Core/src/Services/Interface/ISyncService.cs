/*
 * Sync-job and storage operations: fetching a job, getting or searching StorageX, updating history
 * records, updating StorageZ usage, and adding or reading detect-change items, each taking one
 * request and returning ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface ISyncService
{
    ExecutionResult GetJobSync(GetJobSyncRequest request);
    ExecutionResult GetStorageX(GetStorageXRequest request);
    ExecutionResult SearchStorageX(SearchStorageXRequest request);
    /// <summary>
    /// UpdateHistory, UpdateStatusHistory and UpdateSizeHistory are separate calls, each with its
    /// own request type.
    /// </summary>
    ExecutionResult UpdateHistory(UpdateHistoryRequest request);
    ExecutionResult UpdateStatusHistory(UpdateStatusHistoryRequest request);
    ExecutionResult UpdateSizeHistory(UpdateSizeHistoryRequest request);
    ExecutionResult UpdateStorageZ(UpdateStorageUsedRequest request);
    ExecutionResult AddDetectChangeItem(AddDetectChangeItemRequest request);
    ExecutionResult GetDetectChangeItem(GetDetectChangeItemRequest request);
}
