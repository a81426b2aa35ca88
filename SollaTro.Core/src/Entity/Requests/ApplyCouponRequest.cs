/*
 * Request pairing a coupon code with an app code, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class ApplyCouponRequest: BaseRequest
{
    public string CouponCode { get; set; }
    public string AppCode { get; set; }
}
