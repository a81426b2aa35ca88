/*
 * Recharge sort keys, from TYPE 1 through LAST_UPDATED 3.
 */
namespace SollaTro.Core.Enums.Rental.Transaction;

public enum TransactionRechargeOrderBy
{
    TYPE = 1,
    AMOUNT,
    LAST_UPDATED
}
