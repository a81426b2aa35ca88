namespace TalbeMex.Core;

/// <summary>Outcome of a transfer request, once coalescing is resolved.</summary>
public sealed class SyncEnqueueResult
{
    /// <summary>
    /// The row to report. For a coalesced request this is the row that ran,
    /// not the row first asked for.
    /// </summary>
    public required FileSyncJob Job { get; init; }

    /// <summary>New work to start; false when the request merged into an active job.</summary>
    public bool Publish { get; init; }
}
