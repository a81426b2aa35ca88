using SollaTro.Core.Entity.Payment;

namespace SollaTro.Core.Entity.Response;

/// <summary>
/// Promotion amounts. Data may be null, so check it before iterating.
/// </summary>
public class PromotionViewResponse : BaseResponse
{
    public List<AmountEntity>? Data { get; set; }
}
