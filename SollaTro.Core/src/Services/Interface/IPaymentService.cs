/*
 * Payment operations returning ExecutionResult: condition lookup, payment creation from a
 * RechargeRequest, coupon application, promotion and banner views, and payment calculation.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface IPaymentService
{

    /// <summary>
    /// Same signature as IBillingService.EditInfoExport, so one class implementing both interfaces
    /// can satisfy both with a single public method.
    /// </summary>
    ExecutionResult EditInfoExport(EditInfoExportRequest request);
    ExecutionResult GetPaymentConditional(GetPaymentConditionalRequest request);
    ExecutionResult CreatePayment(RechargeRequest request);
    ExecutionResult ApplyCoupon(ApplyCouponRequest request);
    ExecutionResult PromotionView(PromotionViewRequest request);
    ExecutionResult PromotionBannerView(PromotionBannerViewRequest request);
    ExecutionResult PaymentCalculate(PaymentCalculateRequest request);
}
