/*
 * An audited record of one disk sync worker that tracks its paths, its status and its running file
 * and byte counts against their totals. Creation and modification stamps come through IAuditable.
 */
namespace TalbeMex.Core;

public sealed class DiskSyncWorker : IAuditable
{
    public int Id { get; set; }
    /// <summary>
    /// Each new instance gets a fresh GUID string, so two workers built without an explicit value
    /// never share an id; a mapper or initializer can still overwrite it.
    /// </summary>
    public string WorkerId { get; set; } = Guid.NewGuid().ToString();
    public string? JobId { get; set; }
    public SyncDataStatus Status { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool Deleted { get; set; }
    public bool Activated { get; set; }
    public string? RemotePath { get; set; }
    public string? LocalPath { get; set; }
    public long BytesTotal { get; set; }
    public long FilesTotal { get; set; }
    public long FilesTransferred { get; set; }
    public long BytesTransferred { get; set; }
    public int AgentId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}
