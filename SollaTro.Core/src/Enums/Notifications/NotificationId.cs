namespace SollaTro.Core.Enums.Notifications;
/// <summary>
/// Numeric notification ids. Values are explicit and not contiguous: 6 to 8 are unused, so keep
/// existing numbers when adding new ids.
/// </summary>
public enum NotificationId
{

    /// <summary>
    /// không sử dụng. nginx chưa config route này.
    /// </summary>
    TRANSACTION = 1,
    /// <summary>
    /// Thông báo tắt máy <br />
    ///  - auto renew: nhắc bé 30 phút trc lúc tt<br />
    ///  - tt chưa đủ: 2h trc lúc tt<br />
    /// </summary>
    BILLING_SHUTDOWN = 2,
    /// <summary>
    /// Thông báo máy đã bật
    /// </summary>
    MACHINE_IS_RUNNING = 3,
    PROMOTION = 4,
    /// <summary>
    /// Thông báo machine nhanh có thể thuê
    /// </summary>
    PACKAGE_AVAILABLE = 5,
    CREATED_FIXED_RENTAL = 9,
}
