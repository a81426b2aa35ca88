/*
 * Tracks one support panel sync job: its type, status and step, up to three string parameters, a
 * log, a queue flag and progress.
 */
using SollaTro.Core.Enums.Sync;

namespace SollaTro.Core.Entity.SupportPanel;

public class SupportPanelJobSyncEntity
{
    public int Id { get; set; }
    public SyncJobType Type { get; set; }
    public SyncJobStatus Status { get; set; }
    public SyncStep Step { get; set; }
    public DateTime CreatedAt { get; set; }
    public string? Param1 { get; set; }
    public string? Param2 { get; set; }
    public string? Param3 { get; set; }
    public string? Log { get; set; }
    public bool IsQueue { get; set; }
    public double ProgressPercent { get; set; }
    /// <summary>
    /// Shows "/" when Param1 is null or empty; otherwise it shows Param1 unchanged.
    /// </summary>
    public string GetParamShow => string.IsNullOrEmpty(Param1) ? "/" : Param1;
}
