/*
 * Shows a macOS desktop notification by running osascript with a one-line AppleScript. It returns
 * true only when the process could be started, and false off macOS, for a blank message, or when
 * launching throws.
 */
using SollaTro.App.Messaging;
using SollaTro.App.Services.Notifications;
using System.Diagnostics;

namespace SollaTro.App.Services.Notifications;

/// <summary>
/// macOS notification center via AppleScript. Returns false on failure.
/// </summary>
public sealed class MacNotificationService : IDesktopNotificationService
{
    public Task<bool> TryShowAsync(string message, NotificationLevel level)
    {
        if (!OperatingSystem.IsMacOS() || string.IsNullOrWhiteSpace(message))
            return Task.FromResult(false);

        try
        {
            var script = "display notification \"" + Escape(message) + "\" with title \"talbeMex\"";
            var psi = new ProcessStartInfo("osascript")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            psi.ArgumentList.Add("-e");
            psi.ArgumentList.Add(script);
            using var p = Process.Start(psi);
            // True means osascript was launched, not that the notification appeared; the process
            // is not waited on.
            return Task.FromResult(p is not null);
        }
        catch
        {
            return Task.FromResult(false);
        }
    }

    /// <summary>
    /// Backslashes are escaped before quotes so the backslashes added for quotes are not doubled
    /// again, e.g. a"b becomes a\"b. Line breaks become spaces so the script stays a single-line
    /// string literal.
    /// </summary>
    private static string Escape(string value) =>
        value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", " ").Replace("\n", " ");
}
