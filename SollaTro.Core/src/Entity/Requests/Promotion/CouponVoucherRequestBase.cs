/*
 * Base for promotion requests, carrying the coupon voucher id they target.
 */
namespace SollaTro.Core.Entity.Requests.Promotion
{
    public class CouponVoucherRequestBase
    {
        public int CouponVoucherId { get; set; }
    }
}
