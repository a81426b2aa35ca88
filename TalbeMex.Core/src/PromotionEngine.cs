namespace TalbeMex.Core;

/// <summary>
/// Collects the promotion discount applying to one action, out of the rules that target it. The
/// rules are matched for the partner and the rules actually in effect right now; every tier of a
/// running rule that also covers the action's context is a candidate, and <see cref="Quote"/>
/// settles which of them apply.
/// </summary>
/// <remarks>
/// Pure by design: no I/O, so the same engine quotes both an order and the promotion list's
/// "current discount" label.
/// </remarks>
public static partial class PromotionEngine
{
    /// <summary>
    /// Whether a rule is in force for the context: switched on, its validity window open, and the
    /// partner these balances belong to.
    /// </summary>
    public static bool IsRunning(PromotionRule p, PromotionContext ctx)
    {
        var today = ctx.Today.Date;
        return p.Enabled
            && p.PartnerId == ctx.PartnerId
            && (p.StartAt is not DateTime s || s.Date <= today)
            && (p.EndAt is not DateTime e || today <= e.Date);
    }

    /// <summary>
    /// The discount an order is really paid at. Every tier of the running rules that also covers the
    /// action is matched; per rule, the highest-percent tier covering the amount counts. All
    /// stackable rules are added together; the single highest-percent non-stackable rule wins
    /// instead when its percent exceeds that sum.
    /// </summary>
    public static PromotionQuote Quote(IEnumerable<PromotionRule> promotions, PromotionContext ctx)
    {
        var picked = new List<PromotionMatch>();
        foreach (var p in promotions.Where(p => IsRunning(p, ctx)))
        {
            // Tiers are ordered by minimum amount and then id, so the list the match carries back
            // is stable from one call to the next.
            var targeted = p.Tiers.Where(t => Targets(t, ctx)).OrderBy(t => t.MinAmount ?? 0).ThenBy(t => t.Id).ToArray();
            if (targeted.Length == 0) continue;

            PromotionTierRule? inRange = null;
            // With no amount in the context, inRange stays null and the rule is listed as targeted
            // without being a candidate for the discount.
            if (ctx.Amount is { } amount)
                inRange = targeted
                    .Where(t => t.Percent > 0 && t.CoversAmount(amount))
                    .OrderByDescending(t => t.Percent).ThenBy(t => t.Id)
                    .FirstOrDefault();

            picked.Add(new PromotionMatch(p, targeted, inRange, Applied: false));
        }

        var candidates = picked.Where(m => m.Tier is not null).ToArray();
        var stackable = candidates.Where(m => m.Promotion.Stackable).ToArray();
        var stackableSum = stackable.Sum(m => m.Tier!.Percent);

        var lone = candidates
            .Where(m => !m.Promotion.Stackable)
            .OrderByDescending(m => m.Tier!.Percent).ThenByDescending(m => m.Promotion.Id)
            .FirstOrDefault();

        // A tie goes to the stackable set: the lone rule has to be strictly higher. For example,
        // stackable 5% and 3% add up to 8%, so a lone 8% loses and a lone 10% wins.
        var applied = lone is not null && lone.Tier!.Percent > stackableSum ? [lone] : stackable;
        // Matches are flagged by promotion id, so two rules sharing an id would both be marked
        // applied when either one is.
        var appliedIds = applied.Select(m => m.Promotion.Id).ToHashSet();

        return new(applied.Sum(m => m.Tier!.Percent),
            picked.Select(m => appliedIds.Contains(m.Promotion.Id) ? m with { Applied = true } : m).ToArray());
    }

    /// <summary>
    /// Label of the recharge page's promotion line for a typed amount: the rate of the default
    /// rules' highest tier the amount reaches, plus the highest rate any running rule gives it.
    /// </summary>
    public static RechargeBonusLabel RechargeLabel(IEnumerable<PromotionRule> promotions, PromotionContext ctx,
        decimal amount)
    {
        var priced = ctx with { Amount = amount };
        var rules = promotions.Where(p => IsRunning(p, priced)).ToArray();

        // The ladder takes the highest minimum amount the typed amount reaches and ignores percent
        // except as a tie-break, so it can show less than the current rate.
        decimal ladder = rules.Where(p => p.IsDefault)
            .SelectMany(p => p.Tiers)
            .Where(t => t.Percent > 0 && t.CoversAmount(amount) && TargetsCard(t, priced))
            .OrderByDescending(t => t.MinAmount ?? 0).ThenByDescending(t => t.Percent).ThenBy(t => t.Id)
            .Select(t => t.Percent)
            .FirstOrDefault();

        decimal current = rules.SelectMany(p => p.Tiers)
            .Where(t => t.Percent > 0 && t.CoversAmount(amount) && TargetsCard(t, priced))
            .Select(t => t.Percent)
            .DefaultIfEmpty(0m).Max();

        return new(ladder, current);
    }

    /// <summary>
    /// The check behind <see cref="RechargeLabel"/>: without a chosen payment method only tiers that
    /// name no methods count.
    /// </summary>
    private static bool TargetsCard(PromotionTierRule tier, PromotionContext ctx) =>
        ctx.PaymentMethodId.HasValue || tier.PaymentMethods.Values.Count == 0
            ? Targets(tier, ctx) : false;

    /// <summary>
    /// The gateway's own discount, folded onto its method price: the highest percent among the tiers
    /// of the running promotion whose code is the gateway's, targeting the method and the moment.
    /// Zero when there is none.
    /// </summary>
    public static decimal GatewayPromotionPercent(IEnumerable<PromotionRule> promotions, PromotionContext ctx,
        string internalCode, int paymentMethodId)
    {
        if (string.IsNullOrWhiteSpace(internalCode)) return 0;

        var priced = ctx with { PaymentMethodId = paymentMethodId };
        // Only the first rule with a matching code and running status is considered; later rules
        // that share the code are ignored.
        var rule = promotions.FirstOrDefault(p =>
            string.Equals(p.Code, internalCode, StringComparison.OrdinalIgnoreCase) && IsRunning(p, priced));
        if (rule is null) return 0;

        var percents = rule.Tiers.Where(t => t.Percent > 0 && Targets(t, priced))
            .Select(t => t.Percent).ToArray();
        return percents.Length == 0 ? 0 : percents.Max();
    }
}

/// <summary>
/// What the recharge page's promotion line shows for a typed amount (see
/// <see cref="PromotionEngine.RechargeLabel"/>).
/// </summary>
/// <param name="Percent">
/// The default rules' highest tier the amount reaches; zero when there is none.
/// </param>
/// <param name="CurrentPercent">The highest percent that covers <c>amount</c> at all.</param>
public readonly record struct RechargeBonusLabel(decimal Percent, decimal CurrentPercent);
