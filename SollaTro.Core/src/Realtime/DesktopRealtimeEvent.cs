namespace SollaTro.Core.Realtime;

/// <summary>
/// TalbeMex 下行实时事件基类。
/// </summary>
public abstract record DesktopRealtimeEvent;
