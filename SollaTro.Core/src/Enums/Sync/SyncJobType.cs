/*
 * Sync job kinds in bands: 1 to 4, 6 to 10, 20 to 22, then 30, with 5 unused.
 */
namespace SollaTro.Core.Enums.Sync;

public enum SyncJobType
{
    SYNC_TO_Z = 1,
    DOWLOAD_FROM_S3,
    DELETE_FROM_S3,
    NEWFOLDER_FROM_S3,
    DELETE_FROM_Z = 6,
    RENAME_FROM_Z,
    SYNC_TO_S3,
    NEWFOLDER_FROM_Z,
    KILL_JOB,


    SYNC_INPUT_TO_Z = 20,
    SYNC_OUTPUT_TO_S3,
    DELETE_S3_OUTPUT,

    CLEAN_S3_INPUT = 30,
}
