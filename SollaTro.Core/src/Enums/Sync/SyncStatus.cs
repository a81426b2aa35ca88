namespace SollaTro.Core.Enums.Sync;
/// <summary>
/// Sync state of an item. NOT_SYNC is zero and the default.
/// </summary>
public enum SyncStatus
{
    /// <summary>
    /// Chưa đồng bộ
    /// </summary>
    NOT_SYNC,
    /// <summary>
    /// Đang đồng bộ
    /// </summary>
    SYNCING,
    /// <summary>
    /// Đã đồng bộ
    /// </summary>
    SYNCED,
}
