/*
 * A mutable record of one file sync job that holds its kind, status, current step, owning user,
 * three generic string parameters, a log text and its byte progress. Unlike most of the other
 * records here, it keeps creation and update times without implementing IAuditable.
 */
namespace TalbeMex.Core;

public sealed class FileSyncJob
{
    public int Id { get; set; }
    public SyncJobKind Kind { get; set; }
    public SyncJobStatus Status { get; set; }
    public SyncStep Step { get; set; }
    public string? UserId { get; set; }
    public string? UserName { get; set; }
    public string? HomeDirectory { get; set; }
    public string? Param1 { get; set; }
    public string? Param2 { get; set; }
    public string? Param3 { get; set; }
    public string? Log { get; set; }
    public long BytesTransferred { get; set; }
    public long ProgressMark { get; set; }
    public int AppSyncVersionCode { get; set; }
    public bool Deleted { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset LastUpdatedAt { get; set; }
}
