namespace TalbeMex.Core;

/// <summary>
/// State of a machine pool slot.
/// </summary>
public enum PoolStatus
{
    Idle = 0,
    Reserved,
    InUse,
}
