namespace TalbeMex.Core;

/// <summary>
/// Notifies that a boot server has been assigned to a machine.
/// </summary>
public sealed class PowerServerCommand
{
    /// <summary>
    /// Defaults to the boot-assignment type, so callers set only the machine, MAC and server.
    /// </summary>
    public string CommandType { get; init; } = "MACHINE_BOOT_SERVER_ASSIGNED";

    public int MachineId { get; init; }

    public string? MacAddress { get; init; }

    public int ServerId { get; init; }
}
