namespace TalbeMex.Core;

/// <summary>
/// State of a wallet transaction. The numbers are the server's; no member is named in this code.
/// </summary>
public enum TransactionStatus
{
}
