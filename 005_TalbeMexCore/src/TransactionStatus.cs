namespace TalbeMex.Core;

/// <summary>
/// State of a wallet transaction.
/// </summary>
public enum TransactionStatus
{
    Pending = 0,
    Success,
    Failed,
    Cancelled,
}
