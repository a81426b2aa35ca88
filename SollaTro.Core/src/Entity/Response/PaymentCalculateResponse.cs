/*
 * Response whose Data holds a promotion id and two nullable point amounts, TalbemexPoint and
 * BonusPoint.
 */
namespace SollaTro.Core.Entity.Response;

public class PaymentCalculateResponse : BaseResponse
{
    public PaymentCalculateResponseData? Data { get; set; }
}

public class PaymentCalculateResponseData
{
    public int PromotionId { get; set; }
    public double? TalbemexPoint { get; set; }
    public double? BonusPoint { get; set; }
}
