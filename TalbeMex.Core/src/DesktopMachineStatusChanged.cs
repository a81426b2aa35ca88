namespace TalbeMex.Core;

/// <summary>
/// Pushed to a desktop user on desktop.user.{id}.machine-status: a machine's state, whether it is
/// online, and its loading or image-transfer progress.
/// </summary>
public sealed class DesktopMachineStatusChanged
{
    public int MachineId { get; init; }
    public MachineStatus Status { get; init; }
    public bool Online { get; init; }
    public int LoadingProgress { get; init; }
    public bool VhdxTransferring { get; init; }
    public DateTimeOffset At { get; init; }
    /// <summary>
    /// Why the state changed when it needs telling apart, e.g. "SERVER_FULL" or "FIXED_MAC_BUSY".
    /// </summary>
    public string? Reason { get; init; }
}
