namespace SollaTro.Core.Constants.Transaction;

/// <summary>
/// Column names used to order recharge transactions.
/// </summary>
public class TransactionRechargeOrderByParam
{
    /// <summary>
    /// Recharge queries alias the table as B and use camelCase columns, unlike the coupon query.
    /// </summary>
    public const string TYPE = "B.paymentMethodId";
    public const string AMOUNT = "B.amount";
    public const string LAST_MODIFIED = "B.lastModifiedAt";
}
