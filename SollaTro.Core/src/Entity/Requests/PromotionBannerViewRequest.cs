/*
 * Asks for the promotion banners of one platform.
 */
using SollaTro.Core.Enums.Rental;


namespace SollaTro.Core.Entity.Requests
{
    public class PromotionBannerViewRequest : BaseRequest
    {
        public Platform Platform { get; set; }
    }
}
