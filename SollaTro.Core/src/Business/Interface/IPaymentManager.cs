/*
 * Contract for payment flows: creating a payment from a recharge request, applying coupons,
 * calculating amounts, reading payment conditions, and viewing promotions and banners. All six
 * calls return ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface IPaymentManager
{
    ExecutionResult CreatePayment(RechargeRequest request);
    ExecutionResult ApplyCoupon(ApplyCouponRequest request);
    ExecutionResult PaymentCalculate(PaymentCalculateRequest request);
    ExecutionResult GetPaymentConditional(GetPaymentConditionalRequest request);
    ExecutionResult PromotionView(PromotionViewRequest request);
    ExecutionResult PromotionBannerView(PromotionBannerViewRequest request);
}
