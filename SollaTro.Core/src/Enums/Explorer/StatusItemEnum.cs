namespace SollaTro.Core.Enums.Explorer;

/// <summary>
/// Per-item state in the explorer. The gaps are deliberate: sync states start at 19 and Y drive
/// states at 50, so those numbers stay fixed when earlier members change.
/// </summary>
public enum StatusItemEnum
{
    NORMAL = 1,
    UPLOADING,
    DOWNLOADING,
    MOVING_TO,
    MOVING,
    COPYING,
    PASTING,
    DELETING,
    RENAMING,
    Z_DRIVE_ONLY = 11,
    CAN_NOT_DELETE_RENAME = 12,
    // Alias: WindowsSystemFolderFilter's (006) name for a folder that can't be deleted or renamed.
    Protected = CAN_NOT_DELETE_RENAME,
    // Sync
    SYNC_CHILD_SYNCING = 19,
    SYNC_S3_TO_Z_IN_QUEUE,
    SYNC_S3_TO_Z_NOT_IN_QUEUE,
    SYNC_Z_TO_S3_IN_QUEUE,
    SYNC_Z_TO_S3_NOT_IN_QUEUE,
    SYNC_Y_TO_OUTPUT,
    SYNC_Y_TO_OUTPUT_COMPLETED,
    SYNC_Y_TO_LOCAL_COMPLETED,
    WAITING_SYNC,
    WAITING_RESYNC,

    // Y Drive    
    Y_DRIVE_LOCAL_ONLY = 50,
    Y_DRIVE_S3_ONLY,
    Y_DRIVE_BOTH,
}
