using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeMex.Core;

/// <summary>
/// Changed MySettings writes after a center-tier recharge.
/// Null means this request leaves that setting untouched.
/// </summary>
public sealed record StoragePolicyUpdate(
    int? Level,
    bool WritePaidFlags,
    bool? IsPaid,
    bool? IsPrime,
    bool WritePrimeClassify,
    int? ImageThreshold,
    long? MaxStorageZ,
    long? MaxStorageY,
    int? ExpiredDurationHours,
    bool WriteExpiredDuration);

/// <summary>
/// User's quota becomes the best one paid for so far. Tier purchases only.
/// </summary>
public static class StoragePolicyRules
{
    public static StoragePolicy? Match(
        IEnumerable<StoragePolicy> policies,
        decimal totalRecharge)
    {
        ArgumentNullException.ThrowIfNull(policies);

        // Materialized once because the sequence is walked twice; a lazy source would otherwise be
        // enumerated twice.
        var rows = policies as IReadOnlyList<StoragePolicy> ?? [.. policies];
        StoragePolicy? exactOrLower = null;

        foreach (var row in rows)
        {
            // Strict <= keeps the first row among equal minimums. Example: minimums 0, 50, 100
            // with total 75 pick the 50 row.
            if (row.RechargeMin is not { } minimum
                || totalRecharge < minimum
                || exactOrLower?.RechargeMin is { } boundMinimum && minimum <= boundMinimum)
            {
                continue;
            }

            exactOrLower = row;
        }

        if (exactOrLower is not null)
        {
            return exactOrLower;
        }

        // Fallback when the total is below every minimum, so a user still lands on the entry tier.
        StoragePolicy? lowest = null;
        foreach (var row in rows)
        {
            if (row.RechargeMin is not { } minimum
                || lowest?.RechargeMin is { } bound && minimum >= bound)
            {
                continue;
            }

            lowest = row;
        }

        return lowest;
    }

    public static StoragePolicyUpdate ForRecharge(
        StoragePolicy policy,
        int? currentLevel,
        int? currentImageThreshold,
        long? currentMaxStorageZ,
        long? currentMaxStorageY)
    {
        ArgumentNullException.ThrowIfNull(policy);

        // A center can legitimately classify free/no-center users as Prime;
        // the user's current active status is unchanged.
        var level = Raised(policy.UserLevel, currentLevel);
        return new StoragePolicyUpdate(
            Level: level,
            WritePaidFlags: false,
            IsPaid: null,
            IsPrime: null,
            WritePrimeClassify: level is not null && policy.IsPrime.GetValueOrDefault(),
            ImageThreshold: RaisedImageThreshold(policy.ImageThreshold, currentImageThreshold),
            MaxStorageZ: Raised(policy.MaxStorage, currentMaxStorageZ),
            MaxStorageY: Raised(policy.MaxStorageY, currentMaxStorageY),
            ExpiredDurationHours: policy.ExpiredDurationS3Output,
            WriteExpiredDuration: true);
    }

    /// <summary>
    /// What the user is entitled to under a policy. A missing or non-positive
    /// value falls back to the matching poster tier.
    /// </summary>
    /// <param name="policy">The paid tier.</param>
    public static StorageQuotaGrant Quota(StoragePolicy policy)
    {
        ArgumentNullException.ThrowIfNull(policy);

        var poster = StoragePolicyTiers.Poster
            .FirstOrDefault(row => row.RechargeMin == policy.RechargeMin);
        // Poster is matched by RechargeMin; without a match every fallback is zero.
        var threshold = policy.ImageThreshold ?? poster?.ImageThreshold ?? 0;
        // Zero or negative counts as missing, so a poster value of 0 still yields a grant of 0.
        var quotaZ = policy.MaxStorage > 0 ? policy.MaxStorage : poster?.MaxStorage ?? 0;
        var quotaY = policy.MaxStorageY is > 0 ? policy.MaxStorageY.Value : poster?.MaxStorageY ?? 0;
        return new StorageQuotaGrant(threshold, quotaZ, quotaY);
    }

    public static StoragePolicyUpdate ForSelected(
        StoragePolicy policy,
        int? currentLevel,
        int? currentImageThreshold)
    {
        ArgumentNullException.ThrowIfNull(policy);

        // Picking a quota is a configuration action, not a recharge. Preserve
        // the free/no-center classification exactly; never invent 'Unknown'.
        var level = Raised(policy.UserLevel, currentLevel);
        return new StoragePolicyUpdate(
            level,
            WritePaidFlags: level is not null,
            policy.IsPaid,
            policy.IsPrime,
            WritePrimeClassify: false,
            RaisedImageThreshold(policy.ImageThreshold, currentImageThreshold),
            MaxStorageZ: null,
            MaxStorageY: null,
            ExpiredDurationHours: null,
            WriteExpiredDuration: false);
    }

    /// <summary>
    /// Unlike Raised, a missing current threshold accepts the new value, so a first threshold can
    /// be set.
    /// </summary>
    private static int? RaisedImageThreshold(int? next, int? current) =>
        next is { } value && (current is null || value > current) ? value : null;

    /// <summary>
    /// A null current value never gets raised; the setting stays null.
    /// </summary>
    private static int? Raised(int? next, int? current) =>
        next is { } value && current is { } existing && value > existing ? value : null;

    private static long? Raised(long? next, long? current) =>
        next is { } value && current is { } existing && value > existing ? value : null;
}

/// <summary>What the user is entitled to under a paid rate row.</summary>
/// <param name="ImageThreshold">Renders per included rate window.</param>
/// <param name="MaxStorageZ">Z (local) quota in bytes.</param>
/// <param name="MaxStorageY">Y (transfer) quota in bytes.</param>
public readonly record struct StorageQuotaGrant(
    int ImageThreshold,
    long MaxStorageZ,
    long MaxStorageY);
