/*
 * Holds promotion matches, marks which ones applied, and turns a quote's percent into a bonus
 * amount.
 */
namespace TalbeMex.Core;

public sealed record PromotionMatch(
    PromotionRule Promotion,
    IReadOnlyList<PromotionTierRule> EligibleTiers,
    PromotionTierRule? Tier,
    bool Applied);

public sealed record PromotionQuote(decimal Percent, IReadOnlyList<PromotionMatch> Matches)
{
    public IEnumerable<PromotionMatch> Applied => Matches.Where(m => m.Applied);

    /// <summary>
    /// Rounds to four decimal places, so 250 at Percent 3.5 gives 8.75.
    /// </summary>
    public decimal BonusFor(decimal amount)
        => Math.Round(amount / 100m * Percent, 4);
}
