/*
 * Passes fixed-rental operations to a FixedRentalService owned by this manager: create, image
 * creation, deactivation, renewal, machine renewal and settings. Each method first puts a fresh
 * CancellationTokenSource on the request, replacing any the caller set. It then returns whatever
 * ExecutionResult the service gives back.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Threading;

namespace SollaTro.Core.Business
{
    public class FixedRentalManager : IFixedRentalManager
    {
        /// <summary>
        /// Created once in the constructor. The manager adds no caching or locking around it, so
        /// concurrent calls share this one service object.
        /// </summary>
        private IFixedRentalService fixedRentalService;
        public FixedRentalManager()
        {
            fixedRentalService = new FixedRentalService();
        }
        public ExecutionResult FixedRentalCreate(FixedRentalCreateRequest request)
        {
            // The request object is changed in place, so a caller that reuses it later finds this
            // manager's source on it.
            request.CancellationToken = new CancellationTokenSource();
            return fixedRentalService.FixedRentalCreate(request);
        }
        public ExecutionResult FixedRentalCreateImage(FixedRentalCreateImageRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return fixedRentalService.FixedRentalCreateImage(request);
        }
        public ExecutionResult FixedRentalDeactivate(FixedRentalDeactivateRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return fixedRentalService.FixedRentalDeactivate(request);
        }
        public ExecutionResult FixedRentalRenewal(FixedRentalRenewalRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return fixedRentalService.FixedRentalRenewal(request);
        }
        /// <summary>
        /// Renewal and machine renewal take separate request types and reach separate service
        /// methods; neither calls the other here.
        /// </summary>
        public ExecutionResult FixedRentalRenewalMachine(FixedRentalRenewalMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return fixedRentalService.FixedRentalRenewalMachine(request);
        }
        public ExecutionResult FixedRentalSettings(FixedRentalSettingsRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return fixedRentalService.FixedRentalSettings(request);
        }
    }
}
