/*
 * Carries an immutable status update for one machine, optionally tied to a command, with VHDX
 * transfer flags, loading progress and the VHDX length.
 */
namespace TalbeMex.Core;

public sealed class MachineStatusMessage
{
    public int MachineId { get; init; }

    public int? CommandId { get; init; }

    public MachineStatus Status { get; init; }

    public bool VhdxTransferring { get; init; }

    public bool VhdxTransferred { get; init; }

    public int LoadingProgress { get; init; }

    public long VhdxLength { get; init; }
}
