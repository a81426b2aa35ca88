namespace TalbeMex.Core;

/// <summary>Overwrite quota fields in <c>AspNetUserProfiles</c> (PATCH <c>/api/v1/users/me/farm-quota</c>).</summary>
public sealed record UserFarmQuota(
    int ImageThreshold,
    /// <summary>Z DorvoNex Google Drive used, in bytes.</summary>
    long UsedStorageZ,
    long MaxStorageZ,
    /// <summary>Y Google Drive used, in bytes.</summary>
    long UsedStorageY,
    long MaxStorageY);
