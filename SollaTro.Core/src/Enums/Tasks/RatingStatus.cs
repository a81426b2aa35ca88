namespace SollaTro.Core.Enums.Tasks;

/// <summary>
/// Rating states 1 to 4. PROCCESSING is 4 and comes after CLOSED.
/// </summary>
public enum RatingStatus
{
    /// <summary>
    /// Bắt đầu
    /// </summary>
    INITED = 1,
    /// <summary>
    /// Đang yêu cầu
    /// </summary>
    OPENED,
    /// <summary>
    /// Đã đóng
    /// </summary>
    CLOSED,
    PROCCESSING
}
