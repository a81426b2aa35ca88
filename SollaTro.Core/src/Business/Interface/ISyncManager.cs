/*
 * Contract for fetching sync jobs and updating storage usage. Both calls return ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface ISyncManager
{
    ExecutionResult GetJobSync(GetJobSyncRequest request);
    
    ExecutionResult UpdateStorageZ(UpdateStorageUsedRequest request); 
}
