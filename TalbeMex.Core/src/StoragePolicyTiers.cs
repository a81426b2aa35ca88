namespace TalbeMex.Core;

/// <summary>
/// The advertised ("poster") storage tiers, by minimum total recharge. <see cref="StoragePolicyRules.Quota"/>
/// falls back to the poster row of the same minimum when a policy row leaves a value unset. The
/// figures are this build's own defaults: the server's poster table is not part of this code.
/// </summary>
public static class StoragePolicyTiers
{
    private const long GiB = 1024L * 1024 * 1024;

    public static IReadOnlyList<StoragePolicy> Poster { get; } =
    [
        new() { Name = "Free", RechargeMin = 0, ImageThreshold = 1, MaxStorage = 20 * GiB, MaxStorageY = 10 * GiB },
        new() { Name = "Basic", RechargeMin = 50, ImageThreshold = 3, MaxStorage = 100 * GiB, MaxStorageY = 50 * GiB },
        new() { Name = "Pro", RechargeMin = 200, ImageThreshold = 5, MaxStorage = 300 * GiB, MaxStorageY = 150 * GiB },
        new() { Name = "Prime", RechargeMin = 500, ImageThreshold = 10, MaxStorage = 1024 * GiB, MaxStorageY = 500 * GiB },
    ];
}
