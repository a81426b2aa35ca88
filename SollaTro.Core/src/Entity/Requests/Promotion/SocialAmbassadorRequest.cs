/*
 * Promotion request pairing a user name with a social media link.
 */
namespace SollaTro.Core.Entity.Requests.Promotion
{
    public class SocialAmbassadorRequest : CouponVoucherRequestBase
    {
        public string Username { get; set; }
        public string SocialMediaLink { get; set; }
    }
}
