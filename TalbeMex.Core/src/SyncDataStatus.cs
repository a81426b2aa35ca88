namespace TalbeMex.Core;

/// <summary>
/// State of a user's synced data set. The numbers are the server's; no member is named in this
/// code.
/// </summary>
public enum SyncDataStatus
{
}
