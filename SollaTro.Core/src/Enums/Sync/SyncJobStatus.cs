namespace SollaTro.Core.Enums.Sync;
/// <summary>
/// Sync job states. QUEUE is -1, so NOT_INIT is zero and is the default value, and the rest follow
/// from 1.
/// </summary>
public enum SyncJobStatus
{
    /// <summary>
    /// Chuẩn bị
    /// </summary>
    QUEUE = -1,

    /// <summary>
    /// Đã tạo
    /// </summary>
    NOT_INIT,
    /// <summary>
    /// Đã khởi tạo
    /// </summary>
    INITIALIZED,
    /// <summary>
    /// Đã lên lịch
    /// </summary>
    SCHEDULED,
    /// <summary>
    /// Đang xử lý
    /// </summary>
    PROCESSING,
    /// <summary>
    /// Hoàn thành
    /// </summary>
    SUCCEEDED,
    /// <summary>
    /// Lỗi
    /// </summary>
    FAILED,
    /// <summary>
    /// Chờ xử lý
    /// </summary>
    AWAITING,
    /// <summary>
    /// Đã hủy
    /// </summary>
    CANCELED,
}
