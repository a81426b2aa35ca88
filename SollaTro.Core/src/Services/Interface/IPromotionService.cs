/*
 * Promotion operations: most lookups take no arguments and GetSurveyQuestion takes an integer
 * refId. Only RedeemBuyVoucher and SubmitCouponShowcase accept a CancellationToken, which is why
 * System.Threading is imported.
 */
using System.Threading;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Entity.Requests.Promotion;

namespace SollaTro.Core.Services.Interface;

public interface IPromotionService
{
    ExecutionResult GetActiveLoginBanners();

    ExecutionResult GetActivePromotionPopup();

    ExecutionResult GetActivePromotions();

    ExecutionResult GetAvailableCouponVoucher();

    ExecutionResult GetMyCouponVoucher();

    ExecutionResult GetSurveyQuestion(int refId);

    /// <summary>
    /// Takes the voucher as a CouponVoucherItemDto from the Dto.Promotion namespace rather than as
    /// a request type.
    /// </summary>
    ExecutionResult RedeemBuyVoucher(CouponVoucherItemDto voucher, CancellationToken ct);

    ExecutionResult SubmitCouponShowcase(CouponVoucherRequestBase payload, CancellationToken ct);
}
