namespace SollaTro.Core.Constants.Transaction;

/// <summary>
/// Column names used to order coupon transactions.
/// </summary>
public class TransactionCouponOrderByParam
{
    /// <summary>
    /// Raw column expressions for ORDER BY. Values must match the query's table aliases and column
    /// names exactly.
    /// </summary>
    public const string TYPE = "A.PAYMENT_METHOD_ID";
    public const string TRANSACTION_AT = "A.TRANSACTION_TIME";
}
