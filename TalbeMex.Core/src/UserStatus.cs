namespace TalbeMex.Core;

/// <summary>
/// Account status.
/// </summary>
public enum UserStatus
{
    Active = 1,
    Block,
    Deactive,
}
