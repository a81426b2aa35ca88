namespace SollaTro.App.Messaging;

/// <summary>Severity of a toast sent with <see cref="NotificationMessage"/>.</summary>
public enum NotificationLevel
{
    Info,
    Success,
    Warning,
    Error
}
