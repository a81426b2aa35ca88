namespace TalbeMex.Core;

/// <summary>
/// State of an image transfer job.
/// </summary>
public enum TransferJobStatus
{
    None = 0,
    Processing,
    Succeeded,
    Failed,
    Except,
    NotEnoughSpace,
}
