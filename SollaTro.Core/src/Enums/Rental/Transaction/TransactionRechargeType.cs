/*
 * Recharge filter: ALL 1, SUCCESS 2 and UNSUCCESSFUL 3.
 */
namespace SollaTro.Core.Enums.Rental.Transaction;

public enum TransactionRechargeType
{
    ALL = 1,
    SUCCESS,
    UNSUCCESSFUL
}
