/*
 * Coupon transaction sort keys: TYPE 1 and TRANSACTION_AT 2.
 */
namespace SollaTro.Core.Enums.Rental.Transaction;

public enum TransactionCouponOrderBy
{
    TYPE = 1,
    TRANSACTION_AT,
}
