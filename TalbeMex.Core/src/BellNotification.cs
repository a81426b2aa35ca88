/*
 * Holds a per-user notification request and the user's on/off settings for each notification type.
 * It also provides a writer that sends nothing, reports no stored settings and discards any save.
 */
namespace TalbeMex.Core;

public sealed class BellNotificationRequest
{
    public required string UserId { get; init; }
    public required BellNotificationKind Kind { get; init; }
    public string? BillingId { get; init; }
    public string? TransactionId { get; init; }
    public long? MachineId { get; init; }
}

public sealed class BellNotificationFlags
{
    public bool BootSuccess { get; init; }
    public bool Recharge { get; init; }
    public bool BalanceChange { get; init; }
    public bool Promotion { get; init; }
    public bool Advertisement { get; init; }
}

public sealed class NullBellNotificationWriter : IBellNotificationWriter
{
    /// <summary>
    /// One shared instance is enough because the type holds no state.
    /// </summary>
    public static NullBellNotificationWriter Instance { get; } = new();

    public Task TryNotifyAsync(BellNotificationRequest request, CancellationToken cancellationToken = default) =>
        Task.CompletedTask;

    /// <summary>
    /// Null means no settings are stored for the user, which BellNotificationRules.ShouldNotify
    /// treats as notifying every kind.
    /// </summary>
    public Task<BellNotificationFlags?> GetFlagsAsync(string userId, CancellationToken cancellationToken = default) =>
        Task.FromResult<BellNotificationFlags?>(null);

    public Task SaveFlagsAsync(
        string userId,
        BellNotificationFlags flags,
        CancellationToken cancellationToken = default) =>
        Task.CompletedTask;
}
