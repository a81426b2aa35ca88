namespace TalbeMex.Core;

/// <summary>优惠活动（T_CLOUD_PROMOTION）。Java：PromotionCloudController / CloudPromotion.class。</summary>
/// <param name="Code">优惠码 DEFAULT / NEW / FISTRECHARGE 等</param>
public sealed record PromotionRule(
    int Id,
    string Code,
    string Title,
    bool Enabled,
    bool IsDefault,
    bool Stackable,
    int PartnerId,
    DateTime? StartAt,
    DateTime? EndAt,
    IReadOnlyList<PromotionTierRule> Tiers);

/// <summary>阶梯赠送规则（T_CLOUD_PROMOTION_TIER）。</summary>
/// <remarks>
/// <c>Countries</c> 映射 <c>COUNTRIES</c> JSON；
/// <c>PaymentMethods</c> 映射 <c>PAYMENT_METHODS</c> JSON；<c>Platforms</c> 映射 <c>APP_TYPE</c>。
/// <c>UserIds</c> 映射 <c>USER_ID</c> JSON 的明细 UID 列表（<c>[]</c>=未限制）。
/// </remarks>
/// <param name="SignupWithinHours">Java：Cloud_Promotion_Service.CheckUserreg（users.createdAt 回溯窗口，小时）。</param>
/// <param name="GroupIds">Java：T_CLOUD_PROMOTION_TIER.USER_GROUP。</param>
public sealed record PromotionTierRule(
    int Id,
    decimal Percent,
    string ApplyType,
    decimal? MinAmount,
    decimal? MaxAmount,
    PromotionTarget<string> Countries,
    PromotionTarget<int> PaymentMethods,
    PromotionTarget<int> Platforms,
    IReadOnlyList<string> UserIds,
    IReadOnlyList<int> GroupIds,
    int? SignupWithinHours = null,
    bool FirstRechargeOnly = false)
{
    /// <summary>判断 amount 是否落在本档区间（相邻档段边界为左闭右开）。</summary>
    public bool CoversAmount(decimal amount)
    {
        // A missing MinAmount acts as 0, so "bigger" with no minimum means any positive amount.
        var min = MinAmount ?? 0m;
        // Unknown or empty ApplyType falls back to amount >= min, the left-closed lower bound.
        var ok = (ApplyType ?? string.Empty).Trim().ToLowerInvariant() switch
        {
            "all" => true,
            "bigger" => amount > min,
            "smaller" => amount < min,
            "smaller_equal" => amount <= min,
            _ => amount >= min,
        };
        if (!ok)
        {
            return false;
        }

        // MaxAmount null or not positive means no upper bound; otherwise it is exclusive. Example:
        // min 100, max 500 covers 100 through 499.99 but not 500, which belongs to the next tier.
        return MaxAmount is not > 0m || amount < MaxAmount.Value;
    }
}
