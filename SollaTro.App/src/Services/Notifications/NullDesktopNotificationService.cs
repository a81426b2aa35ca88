using System.Threading.Tasks;
using SollaTro.App.Messaging;

namespace SollaTro.App.Services.Notifications;

/// <summary>
/// In-app fallback used where no native desktop-notification service is registered.
/// Always declines, so the caller paints the custom toast.
/// </summary>
public sealed class NullDesktopNotificationService : IDesktopNotificationService
{
    /// <inheritdoc />
    public Task<bool> TryShowAsync(string message, NotificationLevel level) => Task.FromResult(false);
}
