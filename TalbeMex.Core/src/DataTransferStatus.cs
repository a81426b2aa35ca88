namespace TalbeMex.Core;

/// <summary>
/// State of a data transfer job.
/// </summary>
public enum DataTransferStatus
{
    Queued = 0,
    Running,
    Succeeded,
    Failed,
    Cancelled,
}
