namespace SollaTro.Core.Realtime;

/// <summary>The current user's notifications changed (desktop.user.{id}.notification); the list reloads.</summary>
public sealed record DesktopNotificationChangedEvent : DesktopRealtimeEvent;
