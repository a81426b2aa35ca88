namespace TalbeMex.Core;

/// <summary>
/// Membership level of an account (StoragePolicy.UserLevel holds the same number). The numbers are
/// the server's; no member is named in this code.
/// </summary>
public enum UserLevel
{
}
