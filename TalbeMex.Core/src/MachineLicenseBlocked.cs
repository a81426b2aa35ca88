namespace TalbeMex.Core;

/// <summary>Result of machines blocked by missing licenses during power start.</summary>
public sealed class MachineLicenseBlocked
{
    /// <summary>
    /// The machine that could not start. LicenseNames defaults to an empty array, so readers never
    /// see null even when no names are sent.
    /// </summary>
    public int MachineId { get; init; }

    public string? MachineName { get; init; }

    /// <summary>
    /// An empty array is still possible when a payload carries no license names, so check the
    /// length rather than for null.
    /// </summary>
    public string[] LicenseNames { get; init; } = Array.Empty<string>();

    public int ActiveCount { get; init; }

    public long WaitingSeconds { get; init; }
}
