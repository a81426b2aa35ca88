namespace TalbeMex.Core;

/// <summary>
/// State of a software licence seat. The numbers are the server's; no member is named in this code.
/// </summary>
public enum SoftwareLicenseStatus
{
}
