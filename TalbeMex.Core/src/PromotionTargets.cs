namespace TalbeMex.Core;

public static partial class PromotionEngine
{
    /// <summary>
    /// Whether a tier targets the context: country, payment method and platform pass their
    /// <see cref="PromotionTarget{T}"/> lists (a fact the context doesn't give passes), a listed user
    /// or group must match, a sign-up window needs a sign-up inside it, and a first-recharge tier
    /// skips users who have recharged.
    /// </summary>
    public static bool Targets(PromotionTierRule tier, PromotionContext ctx)
    {
        ArgumentNullException.ThrowIfNull(tier);
        ArgumentNullException.ThrowIfNull(ctx);

        if (!tier.Countries.Allows(ctx.CountryCode!, StringComparer.OrdinalIgnoreCase)) return false;
        if (ctx.PaymentMethodId is { } method && !tier.PaymentMethods.Allows(method)) return false;
        if (ctx.PlatformId is { } platform && !tier.Platforms.Allows(platform)) return false;

        if (tier.UserIds.Count > 0
            && (ctx.UserId is null || !tier.UserIds.Contains(ctx.UserId, StringComparer.OrdinalIgnoreCase)))
            return false;

        if (tier.GroupIds.Count > 0 && (ctx.GroupIds is null || !tier.GroupIds.Any(ctx.GroupIds.Contains)))
            return false;

        if (tier.SignupWithinHours is { } hours
            && (ctx.HoursSinceSignup is not { } since || since > hours))
            return false;

        return !tier.FirstRechargeOnly || ctx.HasRecharged != true;
    }
}
