namespace SollaTro.App.Messaging;

/// <summary>
/// Closes the navigation-bar notification popover.
/// </summary>
public sealed record CloseNotificationsPopoverMessage;
