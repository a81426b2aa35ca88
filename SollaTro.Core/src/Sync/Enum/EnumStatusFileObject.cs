/*
 * Numeric file-object states. Values leave gaps (0, 10, 12 to 18, 25 to 29, 37 to 49), so a
 * default-initialized field holds 0, which no member names, and Enum.IsDefined returns false for
 * these gaps although a cast int still yields a value.
 */
namespace SollaTro.Core.Sync.Enum;

public enum EnumStatusFileObject
{
    NORMAL = 1,
    UPLOADING = 2,
    DOWNLOADING = 3,
    MOVING_TO = 4,
    MOVING = 5,
    COPYING = 6,
    PASTING = 7,
    DELETING = 8,
    RENAMING = 9,
    Z_DRIVE_ONLY = 11,

    SYNC_CHILD_SYNCING = 19,
    SYNC_S3_TO_Z_IN_QUEUE = 20,
    SYNC_S3_TO_Z_NOT_IN_QUEUE = 21,
    SYNC_Z_TO_S3_IN_QUEUE = 22,
    SYNC_Z_TO_S3_NOT_IN_QUEUE = 23,
    SYNC_Y_TO_OUTPUT = 24,
    
    Y_DRIVE_LOCAL_ONLY = 50,
    Y_DRIVE_S3_ONLY = 51,
    Y_DRIVE_BOTH = 52,

    // Aliases: spellings the sync engine (002) uses, same values.
    Normal = NORMAL,
    /// <summary>
    /// Because aliases share values with the upper-case members, a switch cannot list both
    /// spellings as case labels, and ToString on such a value may return either name.
    /// </summary>
    Uploading = UPLOADING,
    DownloadFromStorage = DOWNLOADING,
    InProgressChildSyncing = SYNC_CHILD_SYNCING,
    PendingSyncing = SYNC_S3_TO_Z_IN_QUEUE,
    Syncing = SYNC_S3_TO_Z_NOT_IN_QUEUE,
    PendingSyncingOutput = SYNC_Z_TO_S3_IN_QUEUE,

    /// <summary>
    /// Engine-only badge states (30 and up), which StatusItemEnum does not define.
    /// </summary>
    NotSync = 30,
    UploadWaitting = 31,
    DownloadWaitting = 32,
    DataSyncWaitting = 33,
    DataSyncing = 34,
    ParentPathSyncing = 35,
    Synced = 36,
}
