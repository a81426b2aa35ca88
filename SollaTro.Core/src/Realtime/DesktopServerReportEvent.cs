using SollaTro.Core.Entity.Application;

namespace SollaTro.Core.Realtime;

/// <summary>NATS 载荷内的服务器列表（payload 即 <see cref="EventServerStatusEntity"/> 列表）。</summary>
public sealed record DesktopServerReportEvent(IReadOnlyList<EventServerStatusEntity> Servers)
    : DesktopRealtimeEvent;
