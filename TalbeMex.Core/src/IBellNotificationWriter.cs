namespace TalbeMex.Core;

/// <summary>
/// Writes bell notifications and reads or saves a user's notification flags.
/// </summary>
public interface IBellNotificationWriter
{
    Task TryNotifyAsync(BellNotificationRequest request, CancellationToken cancellationToken = default);

    Task<BellNotificationFlags?> GetFlagsAsync(string userId, CancellationToken cancellationToken = default);

    Task SaveFlagsAsync(string userId, BellNotificationFlags flags, CancellationToken cancellationToken = default);
}
