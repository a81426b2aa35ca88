namespace TalbeMex.Core;

/// <summary>
/// State of a machine pool slot. The numbers are the server's; no member is named in this code.
/// </summary>
public enum PoolStatus
{
}
