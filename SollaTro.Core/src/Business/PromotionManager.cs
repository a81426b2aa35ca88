/*
 * Exposes promotion data, coupon vouchers, survey questions and the promotion popup through a
 * PromotionService held in a readonly field. Unlike the request-based managers, it creates no
 * CancellationTokenSource. Most methods take no token, and the two that do pass the caller's
 * CancellationToken through.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Entity.Requests.Promotion;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Threading;

namespace SollaTro.Core.Business
{
    public class PromotionManager : IPromotionManager
    {
        /// <summary>
        /// Readonly, so after the constructor the service cannot be swapped.
        /// </summary>
        private readonly IPromotionService _promotionService;

        public PromotionManager()
        {
            _promotionService = new PromotionService();
        }

        public ExecutionResult GetMyCouponVoucher()
        {
            return _promotionService.GetMyCouponVoucher();
        }

        public ExecutionResult GetActivePromotions()
        {
            return _promotionService.GetActivePromotions();
        }

        public ExecutionResult GetAvailableCouponVoucher()
        {
            return _promotionService.GetAvailableCouponVoucher();
        }

        public ExecutionResult GetSurveyQuestion(int refId)
        {
            return _promotionService.GetSurveyQuestion(refId);
        }

        /// <summary>
        /// The caller's token is passed on as received. A default token here gives the service one
        /// that can never be cancelled.
        /// </summary>
        public ExecutionResult RedeemBuyVoucher(CouponVoucherItemDto voucher, CancellationToken ct)
        {
            return _promotionService.RedeemBuyVoucher(voucher, ct);
        }

        public ExecutionResult SubmitCouponShowcase(CouponVoucherRequestBase payload, CancellationToken ct)
        {
            return _promotionService.SubmitCouponShowcase(payload, ct);
        }

        public ExecutionResult GetActivePromotionPopup()
        {
            return _promotionService.GetActivePromotionPopup();
        }
    }
}
