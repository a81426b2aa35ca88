namespace TalbeMex.Core;

/// <summary>Machine class used when computing output-ready UTC re-presentation window.</summary>
public sealed record OutputMachineActivity(
    bool MachineRunning,
    DateTimeOffset? LatestActivityUtc);
