/*
 * Implements ITransferWithImageManager as a pass-through to a TransferWithImageService. It covers
 * adding, retrying, listing and clearing transfer jobs, and listing, deleting and touching image
 * mountings by machine or by user. Every method gives the request a new CancellationTokenSource
 * and returns the service's ExecutionResult unchanged.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using log4net;

namespace SollaTro.Core.Business
{
    /// <summary>
    /// Manager for TransferWithImage business operations.
    /// Implements the Business layer in the three-layer architecture with interface ITransferWithImageManager.
    /// </summary>
    public class TransferWithImageManager : ITransferWithImageManager
    {
        /// <summary>
        /// Assigned once in the constructor; this is the only state the manager keeps.
        /// </summary>
        private ITransferWithImageService transferWithImageService;

        public TransferWithImageManager()
        {
            // Built directly rather than passed in, so each manager has its own service instance.
            transferWithImageService = new TransferWithImageService();
        }

        public ExecutionResult AddJobTransferWithImage(AddJobTransferWithImageRequest request)
        {
            // Overwrites any earlier source on the request, so reusing one request object still
            // gives each call a new source.
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return transferWithImageService.AddJobTransferWithImage(request);
        }

        public ExecutionResult RetryJobTransferWithImage(RetryJobTransferWithImageRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return transferWithImageService.RetryJobTransferWithImage(request);
        }

        /// <summary>
        /// Get image mounting list by machine id.
        /// </summary>
        public ExecutionResult GetImageMountingByMachineId(GetImageMountingByMachineIdRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            // Machine-scoped lookups take a request type of their own, unlike the token-based and
            // clear-all calls further down, which take a plain BaseRequest.
            return transferWithImageService.GetImageMountingByMachineId(request);
        }

        /// <summary>
        /// Delete image mounting by machine id.
        /// </summary>
        public ExecutionResult DeleteImageMountingByMachineId(DeleteImageMountingByMachineIdRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return transferWithImageService.DeleteImageMountingByMachineId(request);
        }

        /// <summary>
        /// Delete all job transfer done.
        /// </summary>
        public ExecutionResult DeleteAllJobTransferDone(BaseRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            // Takes a plain BaseRequest with no job or machine type of its own, unlike
            // DeleteImageMountingByMachineId above.
            return transferWithImageService.DeleteAllJobTransferDone(request);
        }

        /// <summary>
        /// Update last modified image mounting by machine id.
        /// </summary>
        public ExecutionResult UpdateLastModifiedImageMountingByMachineId(UpdateLastModifiedImageMountingByMachineIdRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return transferWithImageService.UpdateLastModifiedImageMountingByMachineId(request);
        }

        public ExecutionResult GetImageMountingByUserName(GetImageMountingByUsernameRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            // The manager method is spelled UserName, while the request type and service method
            // use Username; both spellings belong to this one call path.
            return transferWithImageService.GetImageMountingByUsername(request);
        }

        /// <summary>
        /// Get transfer with image job by machine id.
        /// </summary>
        public ExecutionResult GetTransferWithImageJobByMachineId(GetJobTransferWithImageRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            return transferWithImageService.GetTransferWithImageJobByMachineId(request);
        }

        public ExecutionResult GetTransferWithImageJobByToken(BaseRequest request)
        {
            request.CancellationToken = new System.Threading.CancellationTokenSource();
            // Like DeleteAllJobTransferDone, this takes a plain BaseRequest, whereas
            // GetTransferWithImageJobByMachineId uses a dedicated request type.
            return transferWithImageService.GetTransferWithImageJobByToken(request);
        }
    }
}
