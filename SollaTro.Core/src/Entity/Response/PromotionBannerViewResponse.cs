using SollaTro.Core.Entity.Payment;

namespace SollaTro.Core.Entity.Response;

/// <summary>
/// Promotion banners. Data may be null, so check it before iterating.
/// </summary>
public class PromotionBannerViewResponse: BaseResponse
{
    public List<BannerEntity>? Data { get; set; }
}
