namespace TalbeMex.Core;

/// <summary>
/// State of a software licence seat.
/// </summary>
public enum SoftwareLicenseStatus
{
    Inactive = 0,
    Active,
    Blocked,
    Expired,
}
