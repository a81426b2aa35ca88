using System.Threading.Tasks;
using SollaTro.App.Messaging;

namespace SollaTro.App.Services.Notifications;

/// <summary>
/// Best-effort OS desktop (toast) notifications. Lets an INFO/SUCCESS/WARNING/ERROR notice reach the user
/// even when the app window is hidden or minimized, using the platform's native notification system.
/// </summary>
public interface IDesktopNotificationService
{
    /// <summary>
    /// Shows a desktop notification for the given message + level. Returns true if the platform notification
    /// system accepted it, false if unsupported/failed (callers should then fall back to an in-app snackbar).
    /// </summary>
    Task<bool> TryShowAsync(string message, NotificationLevel level);
}
