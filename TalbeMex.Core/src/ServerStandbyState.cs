namespace TalbeMex.Core;

/// <summary>
/// Whether a physical server is held in standby. The numbers are the server's; no member is named
/// in this code.
/// </summary>
public enum ServerStandbyState
{
}
