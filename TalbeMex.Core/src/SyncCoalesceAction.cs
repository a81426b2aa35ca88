namespace TalbeMex.Core;

/// <summary>
/// What to do with a new sync request: create a job, reuse a queued one, or wait for a running one.
/// </summary>
public enum SyncCoalesceAction
{
    Create,
    Reuse,
    Await,
}
