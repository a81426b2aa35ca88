/*
 * Carries no data, so only its arrival matters; all instances compare equal.
 */
namespace SollaTro.App.Messaging;

public sealed record UserNotificationsChangedMessage();
