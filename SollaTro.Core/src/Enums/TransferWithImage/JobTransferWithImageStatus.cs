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
    PENDING = PROCESSING,
    // The same six states, in order, as the app's task list, folder progress and converters spell them.
    Waiting = NONE, Running = PROCESSING, Done = SUCCEED, Failure = FAILED, Cancel = EXCEPT, SkipBecauseExistingPath = NOT_ENOUGH_SPACE,
    Queued = NONE, Copying = PROCESSING, Completed = SUCCEED, Failed = FAILED, InvalidRuleData = EXCEPT, UserRefusedStorage = NOT_ENOUGH_SPACE,
    Pending = NONE, Processing = PROCESSING, Finish = SUCCEED
}
