namespace TalbeMex.Core;

/// <summary>
/// Sync job kinds. Value 5 is unused; input/output jobs start at 20, cleanup at 30.
/// </summary>
public enum SyncJobKind
{
    SyncToZ = 1,
    DownloadFromS3,
    DeleteFromS3,
    NewFolderFromS3,
    DeleteFromZ = 6,
    RenameFromZ,
    SyncToS3,
    NewFolderFromZ,
    KillJob,
    SyncInputToZ = 20,
    SyncOutputToS3,
    DeleteS3Output,
    CleanS3Input = 30,
}
