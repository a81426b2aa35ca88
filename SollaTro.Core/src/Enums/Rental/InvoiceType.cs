/*
 * Invoice kinds; BILLING is 0 and so the default, and TRANSACTION is 1.
 */
namespace SollaTro.Core.Enums.Rental;

public enum InvoiceType
{
    BILLING,
    TRANSACTION,
}
