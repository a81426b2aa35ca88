/*
 * Coupon transaction filter: ALL 1, REFUND 2 and AFFILIATE_PROGRAM 3.
 */
namespace SollaTro.Core.Enums.Rental.Transaction;

public enum TransactionCouponType
{
    ALL = 1,
    REFUND,
    AFFILIATE_PROGRAM
}
