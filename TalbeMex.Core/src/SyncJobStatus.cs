namespace TalbeMex.Core;

/// <summary>
/// Sync job states. Queue is -1, so NotInit is zero and the default.
/// </summary>
public enum SyncJobStatus
{
    Queue = -1,
    NotInit,
    Initialized,
    Scheduled,
    Processing,
    Completed,
    Failed,
    Awaiting,
    Cancelled,
}
