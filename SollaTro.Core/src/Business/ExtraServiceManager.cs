/*
 * Forwards extra-service calls to one ExtraServiceService created with the manager, after
 * attaching a new CancellationTokenSource to each incoming request. The service's ExecutionResult
 * is returned without change.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Threading;

namespace SollaTro.Core.Business
{
    public class ExtraServiceManager : IExtraServiceManager
    {
        /// <summary>
        /// Typed by the interface but filled only by the constructor, so every call on this manager
        /// reaches the same service object.
        /// </summary>
        private IExtraServiceService extraServiceService;
        public ExtraServiceManager()
        {
            extraServiceService = new ExtraServiceService();
        }
        public ExecutionResult CreateRequest(CommonCreateRequestRequest request)
        {
            // A null request throws here, before the service is reached.
            request.CancellationToken = new CancellationTokenSource();
            return extraServiceService.CreateRequest(request);
        }
        public ExecutionResult ExtraServiceCheckPort(CheckPortRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return extraServiceService.ExtraServiceCheckPort(request);
        }
        public ExecutionResult ExtraServiceHistoryView(ExtraServiceHistoryViewRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return extraServiceService.ExtraServiceHistoryView(request);
        }
    }
}
