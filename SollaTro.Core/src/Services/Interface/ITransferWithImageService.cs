/*
 * Transfer-with-image jobs and the image-mounting records tied to machines or usernames: adding
 * and retrying jobs, reading jobs by machine id or from a BaseRequest, deleting finished jobs, and
 * reading, deleting or updating the last-modified value of mount records. Every member returns
 * ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;


namespace SollaTro.Core.Services.Interface;

public interface ITransferWithImageService
{
    ExecutionResult AddJobTransferWithImage(AddJobTransferWithImageRequest request);
    ExecutionResult RetryJobTransferWithImage(RetryJobTransferWithImageRequest request);
    ExecutionResult GetImageMountingByMachineId(GetImageMountingByMachineIdRequest request);
    ExecutionResult DeleteImageMountingByMachineId(DeleteImageMountingByMachineIdRequest request);
    /// <summary>
    /// Takes only BaseRequest, so the signature has no job- or machine-specific parameter type.
    /// </summary>
    ExecutionResult DeleteAllJobTransferDone(BaseRequest request);
    ExecutionResult UpdateLastModifiedImageMountingByMachineId(UpdateLastModifiedImageMountingByMachineIdRequest request);
    ExecutionResult GetImageMountingByUsername(GetImageMountingByUsernameRequest request);
    ExecutionResult GetTransferWithImageJobByMachineId(GetJobTransferWithImageRequest request);
    /// <summary>
    /// Like DeleteAllJobTransferDone, this takes only BaseRequest rather than a job request type.
    /// </summary>
    ExecutionResult GetTransferWithImageJobByToken(BaseRequest request);
}
