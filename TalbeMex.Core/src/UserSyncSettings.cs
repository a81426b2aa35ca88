namespace TalbeMex.Core;

/// <summary>Per-user DorvoNex sync settings and storage presentation state in <c>UserSyncSettings</c>.</summary>
public sealed class UserSyncSettings
{
    /// <summary>ASP.NET Identity user id (<c>AspNetUsers.Id</c>).</summary>
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// Z and Y are separate pools, each with its own cap and used total. UserFarmQuota documents
    /// the used values as bytes.
    /// </summary>
    public long MaxStorageZ { get; set; }
    public long MaxStorageY { get; set; }
    public long UsedStorageZ { get; set; }
    public long UsedStorageY { get; set; }
    public SyncDataStatus SyncDataStatus { get; set; }
    public bool CleanedS3 { get; set; }

    /// <summary>Per-user image count cap for the job form.</summary>
    public int ImageThreshold { get; set; }
}
