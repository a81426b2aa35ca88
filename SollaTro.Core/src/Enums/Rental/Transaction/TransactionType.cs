/*
 * Transaction filter; ALL and PROCESSING both equal 1, and PROCESSED is 2.
 */
namespace SollaTro.Core.Enums.Rental.Transaction;

public enum TransactionType
{
    ALL = 1,
    PROCESSING = 1,
    PROCESSED
}
