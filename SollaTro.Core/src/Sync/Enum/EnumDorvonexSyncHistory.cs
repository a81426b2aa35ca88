namespace SollaTro.Core.Sync.Enum;

/// <summary>
/// Kind of sync history entry. The values have gaps, so they must not be renumbered.
/// </summary>
public enum EnumDorvonexSyncHistory
{
    UPLOAD = 1,
    DOWNLOAD = 2,
    DELETE = 3,
    NEWFOLDER = 4,
    UPLOAD_KEEP_LOCAL_PATH = 6,
    COPY_TO_Z = 8,
    SYNC_INPUT_TO_Z = 20,
    SYNC_OUTPUT_TO_S3 = 21,
    DELETE_S3_OUTPUT = 22,

    // Aliases: spellings the sync engine (002) uses, same values.
    InputUploadFolder = UPLOAD,
}
