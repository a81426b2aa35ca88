/*
 * Wraps a disk sync progress update; Finished becomes true once its status is completed, failed or
 * cancelled.
 */
using TalbeMex.Core;

namespace SollaTro.App.Messaging;

public sealed record UserDiskSyncProgressMessage(DiskSyncProgressMessage Progress)
{
    public bool Finished => Progress.Status is SyncJobStatus.Completed or SyncJobStatus.Failed
        or SyncJobStatus.Cancelled;
}
