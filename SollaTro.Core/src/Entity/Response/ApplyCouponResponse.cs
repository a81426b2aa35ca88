/*
 * Response with no payload of its own; callers read only the inherited Result, ErrorCode and
 * Message.
 */
namespace SollaTro.Core.Entity.Response
{
    public class ApplyCouponResponse : BaseResponse
    {
    }
}
