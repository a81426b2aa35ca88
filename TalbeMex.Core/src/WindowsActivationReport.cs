namespace TalbeMex.Core;

/// <summary>
/// Small Windows activation slice reported for a machine.
/// </summary>
public sealed class WindowsActivationReport
{
    public int MachineId { get; init; }

    /// <summary>
    /// Defaults to an empty string, never null after construction.
    /// </summary>
    public string ProductKeyTail { get; init; } = string.Empty;
}
