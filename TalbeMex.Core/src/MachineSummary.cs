/*
 * Declares a positional record that summarises a machine, and an init-only progress event for one
 * transfer step on a server, with an optional command id and percent.
 */
namespace TalbeMex.Core;

public record MachineSummary(int Id, string Name, MachineStatus Status, OperatingSystemKind OperatingSystem, string? IpAddress);

public sealed class MachineTransferProgress
{
    public int MachineId { get; init; }

    public int ServerId { get; init; }

    public int? CommandId { get; init; }

    public string Operation { get; init; } = string.Empty;

    public string Step { get; init; } = string.Empty;

    public int? Percent { get; init; }

    public string? Detail { get; init; }

    public DateTimeOffset At { get; init; }
}
