namespace TalbeMex.Core;

/// <summary>
/// Membership level of an account (StoragePolicy.UserLevel holds the same number).
/// </summary>
public enum UserLevel
{
    Free = 0,
    Paid = 1,
    Prime = 2,
}
