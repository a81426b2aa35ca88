namespace SollaTro.Core.Enums.TransferWithImage;

/// <summary>
/// Image transfer job state. NONE is zero.
/// </summary>
public enum JobTransferWithImageStatus
{
    NONE = 0,
    PROCESSING,
    SUCCEED,
    FAILED,
    EXCEPT,
    NOT_ENOUGH_SPACE,
    // Not yet finished: everything after it is a final state.
    PENDING = PROCESSING
}
