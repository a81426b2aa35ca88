namespace SollaTro.Core.Realtime;

/// <summary>The current user's balance changed (desktop.user.{id}.balance); the screens reload it.</summary>
public sealed record DesktopBalanceChangedEvent : DesktopRealtimeEvent;
