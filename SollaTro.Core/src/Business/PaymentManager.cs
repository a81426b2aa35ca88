/*
 * Sends payment-related requests through one PaymentService: export info editing, conditional
 * lookups, recharge, coupons, promotion views and price calculation. Each call replaces the
 * request's CancellationTokenSource with a new one before forwarding, and the ExecutionResult
 * comes back unaltered.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Threading;

namespace SollaTro.Core.Business
{
    public class PaymentManager : IPaymentManager
    {
        /// <summary>
        /// Built in the constructor and never reassigned, so the service instance lives as long as
        /// the manager.
        /// </summary>
        private IPaymentService paymentService;
        public PaymentManager()
        {
            paymentService = new PaymentService();
        }

        public ExecutionResult EditInfoExport(EditInfoExportRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return paymentService.EditInfoExport(request);
        }

        public ExecutionResult GetPaymentConditional(GetPaymentConditionalRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return paymentService.GetPaymentConditional(request);
        }

        /// <summary>
        /// The method name differs from its request type. CreatePayment takes a RechargeRequest,
        /// which reaches the service's CreatePayment unchanged apart from the new source.
        /// </summary>
        public ExecutionResult CreatePayment(RechargeRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return paymentService.CreatePayment(request);
        }

        public ExecutionResult ApplyCoupon(ApplyCouponRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return paymentService.ApplyCoupon(request);
        }

        public ExecutionResult PromotionView(PromotionViewRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return paymentService.PromotionView(request);
        }

        public ExecutionResult PromotionBannerView(PromotionBannerViewRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return paymentService.PromotionBannerView(request);
        }

        /// <summary>
        /// No calculation is done here; the figure comes entirely from the service result.
        /// </summary>
        public ExecutionResult PaymentCalculate(PaymentCalculateRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return paymentService.PaymentCalculate(request);
        }
    }
}
