namespace TalbeMex.Core;

/// <summary>
/// Step of a sync job. Analyzing is zero; the last three are terminal outcomes.
/// </summary>
public enum SyncStep
{
    Analyzing,
    Transfering,
    Completed,
    Timeout,
    Killed,
    Hang,
}
