namespace TalbeMex.Core;

/// <summary>
/// State of a user's synced data set.
/// </summary>
public enum SyncDataStatus
{
    None = 0,
    Syncing,
    Synced,
    Failed,
}
