namespace TalbeMex.Core;

/// <summary>Per-user farm counters returned by <c>/api/v1/users/me/farm-stats</c>.</summary>
public sealed record UserFarmStats(
    int TotalImage,
    int ImageThreshold,
    long TotalStorage,
    long StorageThreshold,
    long TotalStorageY,
    long StorageYThreshold,
    DateTimeOffset? OutputReadyUntil = null);
