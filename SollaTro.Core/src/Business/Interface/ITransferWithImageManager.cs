/*
 * Contract for transfer-with-image jobs and image mountings. Jobs are added, retried, cleared when
 * done, and read either by machine id or, through GetTransferWithImageJobByToken, from a bare
 * BaseRequest. Mountings are read by machine id or user name, deleted, and have their
 * last-modified time updated by machine id. Each call returns an ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface ITransferWithImageManager
{
    ExecutionResult AddJobTransferWithImage(AddJobTransferWithImageRequest request);
    
    ExecutionResult RetryJobTransferWithImage(RetryJobTransferWithImageRequest request);
    
    ExecutionResult GetImageMountingByMachineId(GetImageMountingByMachineIdRequest request);
    
    ExecutionResult DeleteImageMountingByMachineId(DeleteImageMountingByMachineIdRequest request);
    
    ExecutionResult DeleteAllJobTransferDone(BaseRequest request);
    
    ExecutionResult UpdateLastModifiedImageMountingByMachineId(UpdateLastModifiedImageMountingByMachineIdRequest request);
    
    ExecutionResult GetImageMountingByUserName(GetImageMountingByUsernameRequest request);
    
    ExecutionResult GetTransferWithImageJobByMachineId(GetJobTransferWithImageRequest request);
    
    ExecutionResult GetTransferWithImageJobByToken(BaseRequest request);
}
