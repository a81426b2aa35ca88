/*
 * Contract for coupon, voucher, promotion and survey data. Four reads take no arguments. Redeeming
 * a voucher and submitting a showcase payload accept a CancellationToken, and GetSurveyQuestion
 * takes an integer refId.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Entity.Requests.Promotion;
using System.Threading;

namespace SollaTro.Core.Business.Interface;

public interface IPromotionManager
{
    ExecutionResult GetMyCouponVoucher();
    ExecutionResult GetActivePromotions();
    ExecutionResult GetAvailableCouponVoucher();
    ExecutionResult GetSurveyQuestion(int refId);
    ExecutionResult RedeemBuyVoucher(CouponVoucherItemDto voucher, CancellationToken ct);
    ExecutionResult SubmitCouponShowcase(CouponVoucherRequestBase payload, CancellationToken ct);
    ExecutionResult GetActivePromotionPopup();
}
