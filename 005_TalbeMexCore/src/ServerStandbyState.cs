namespace TalbeMex.Core;

/// <summary>
/// Whether a physical server is held in standby.
/// </summary>
public enum ServerStandbyState
{
    None = 0,
    Standby,
    Waking,
}
