namespace TalbeMex.Core;

/// <summary>
/// Lifecycle state of a snapshot; counts from zero.
/// </summary>
public enum SnapshotStatus
{
    Saved,
    Creating,
    Succeed,
    Error,
    Restoring,
}
