/*
 * Checks how PromotionEngine picks a bonus percent and which tiers fit a context. Stackable rules
 * add up, a lone non-stackable rule replaces that sum when it is higher, and rules outside their
 * window or for another partner drop out. Targets decides whether one tier fits a
 * PromotionContext. Tier and Rule build records that are open by default (Any targets, empty user
 * and group lists, enabled, partner 0), so each case sets only the field it tests.
 */
using TalbeMex.Core;

namespace SollaTro.Tests.Lib;

public class PromotionEngineTests
{
    private static readonly DateTime Today = new(2026, 3, 10);

    /// <summary>
    /// Builds a tier whose targets accept anything unless an argument narrows them. The optional
    /// minimum is the amount the context must reach: in the quote test a minimum of 100 passes at
    /// 150 and a minimum of 200 does not.
    /// </summary>
    private static PromotionTierRule Tier(int id, decimal percent, decimal? min = null,
        PromotionTarget<string>? countries = null, PromotionTarget<int>? methods = null,
        IReadOnlyList<string>? users = null, IReadOnlyList<int>? groups = null,
        int? signupHours = null, bool firstRecharge = false) =>
        new(id, percent, "", min, null, countries ?? PromotionTarget<string>.Any, methods ?? PromotionTarget<int>.Any,
            PromotionTarget<int>.Any, users ?? [], groups ?? [], signupHours, firstRecharge);

    private static PromotionRule Rule(int id, bool stackable, params PromotionTierRule[] tiers) =>
        new(id, "R" + id, "", Enabled: true, IsDefault: false, stackable, PartnerId: 0, null, null, tiers);

    [Fact]
    public void QuoteStacksRulesUnlessALoneRuleBeatsTheSum()
    {
        // At 150 the first rule's 5% tier qualifies, but its 9% tier needs 200. The stackable
        // rules give 5 + 3 = 8, which beats rule 3's lone 7%, so the bonus on 150 is 12.
        var ctx = new PromotionContext(Today, Amount: 150m);
        var rules = new[]
        {
            Rule(1, true, Tier(10, 5m, min: 100m), Tier(11, 9m, min: 200m)),
            Rule(2, true, Tier(20, 3m)),
            Rule(3, false, Tier(30, 7m)),
        };

        var quote = PromotionEngine.Quote(rules, ctx);

        Assert.Equal(8m, quote.Percent);
        Assert.Equal([1, 2], quote.Applied.Select(m => m.Promotion.Id).Order());
        Assert.Equal(12m, quote.BonusFor(150m));

        // A non-stackable 10% exceeds the stacked 8%, so it replaces the sum and is the only rule
        // applied.
        var lone = PromotionEngine.Quote([.. rules, Rule(4, false, Tier(40, 10m))], ctx);
        Assert.Equal(10m, lone.Percent);
        Assert.Equal([4], lone.Applied.Select(m => m.Promotion.Id));
    }

    [Fact]
    public void RuleOutsideItsWindowOrForAnotherPartnerIsNotRunning()
    {
        var ctx = new PromotionContext(Today, Amount: 50m);
        // One rule ended yesterday and the other is moved to partner 3, so neither is running and
        // the percent is 0.
        var ended = Rule(1, true, Tier(1, 5m)) with { EndAt = Today.AddDays(-1) };
        var otherPartner = Rule(2, true, Tier(2, 5m)) with { PartnerId = 3 };

        Assert.Equal(0m, PromotionEngine.Quote([ended, otherPartner], ctx).Percent);
    }

    /// <summary>
    /// Each row holds a tier, a context and whether Targets should accept it. The VN rows show that
    /// a true flag in a PromotionTarget makes its list a blacklist.
    /// </summary>
    public static TheoryData<PromotionTierRule, PromotionContext, bool> TargetCases => new()
    {
        // Country lists are case-insensitive; a blacklist rejects a listed country.
        { Tier(1, 5m, countries: new(false, ["VN"])), new(Today, CountryCode: "vn"), true },
        { Tier(1, 5m, countries: new(true, ["VN"])), new(Today, CountryCode: "VN"), false },
        // A fact the context doesn't give passes a target list.
        { Tier(1, 5m, methods: new(false, [1])), new(Today), true },
        { Tier(1, 5m, methods: new(false, [1])), new(Today, PaymentMethodId: 2), false },
        // Listed users and groups must match.
        { Tier(1, 5m, users: ["u1"]), new(Today, UserId: "u1"), true },
        { Tier(1, 5m, users: ["u1"]), new(Today), false },
        { Tier(1, 5m, groups: [4, 5]), new(Today, GroupIds: [5]), true },
        { Tier(1, 5m, groups: [4, 5]), new(Today, GroupIds: [6]), false },
        // A sign-up window needs a sign-up inside it.
        { Tier(1, 5m, signupHours: 24), new(Today, HoursSinceSignup: 23.5m), true },
        { Tier(1, 5m, signupHours: 24), new(Today, HoursSinceSignup: 30m), false },
        { Tier(1, 5m, signupHours: 24), new(Today), false },
        // A first-recharge tier skips only users known to have recharged.
        { Tier(1, 5m, firstRecharge: true), new(Today, HasRecharged: true), false },
        { Tier(1, 5m, firstRecharge: true), new(Today), true },
    };

    [Theory]
    [MemberData(nameof(TargetCases))]
    public void TierTargetsTheContext(PromotionTierRule tier, PromotionContext ctx, bool expected)
    {
        Assert.Equal(expected, PromotionEngine.Targets(tier, ctx));
    }
}
