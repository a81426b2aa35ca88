/*
 * Immutable record that tags a notification message and level with a Guid.
 */
using SollaTro.App.Messaging;
using System;

namespace SollaTro.App.ViewModels
{
    public sealed record NotificationItem(Guid Id, string Message, SollaTro.App.Messaging.NotificationLevel Level);
}
