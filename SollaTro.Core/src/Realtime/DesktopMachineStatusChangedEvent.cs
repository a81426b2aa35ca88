using TalbeMex.Core;

namespace SollaTro.Core.Realtime;

/// <summary>NATS → SollaTro：机器在线 / 状态 / 转换进度（payload 对齐 <see cref="TalbeMex.Core.DesktopMachineStatusChanged"/>）。</summary>
public sealed record DesktopMachineStatusChangedEvent(
    int MachineId,
    MachineStatus Status,
    bool Online,
    int LoadingProgress,
    bool VhdxTransferring,
    DateTimeOffset At,
    string? Reason = null)
    : DesktopRealtimeEvent;
