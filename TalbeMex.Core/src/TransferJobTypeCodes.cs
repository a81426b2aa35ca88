/*
 * String codes naming transfer job types, plus fixed ids for the two snapshot types. Two
 * predicates sort a code into an image-worker job or a control-plane job, and a code may match
 * neither.
 */
namespace TalbeMex.Core;

public static class TransferJobTypeCodes
{
    public const string MoveImage = "MOVE_IMAGE";
    public const string MoveToOnline = "MOVE_TO_ONLINE";
    public const string CopyImage = "COPY_IMAGE";
    public const string CompressImage = "COMPRESS_IMAGE";
    public const string CloneImage = "CLONE_IMAGE";
    public const string CreateSnapshot = "CREATE_SNAPSHOT";
    public const string RestoreSnapshot = "RESTORE_SNAPSHOT";
    public const string SendTelegramMessage = "SEND_TELEGRAM_MESSAGE";
    public const string CopyDataToImage = "COPY_DATA_TO_IMAGE";
    public const string ResetServer = "RESET_SERVER";
    public const string MountImage = "MOUNT_IMAGE";
    public const string StartMachine = "START_MACHINE";
    public const string StopMachine = "STOP_MACHINE";
    public const string CreateMachine = "CREATE_MACHINE";
    public const string RemoveMachine = "REMOVE_MACHINE";

    // Snapshot types carry fixed job type ids.
    public const int CreateSnapshotJobTypeId = 5;
    public const int RestoreSnapshotJobTypeId = 6;

    /// <summary>
    /// Matching is exact and case-sensitive, so "clone_image" or a null code returns false.
    /// </summary>
    public static bool IsImageWorkerJob(string jobTypeCode) =>
        jobTypeCode is CloneImage or RemoveMachine or CreateSnapshot or RestoreSnapshot or MoveToOnline;

    /// <summary>
    /// CreateMachine is the only control-plane code, and it is not in the image-worker set.
    /// </summary>
    public static bool IsControlPlaneJob(string jobTypeCode) => jobTypeCode is CreateMachine;
}
