/*
 * Billing history filter: ALL 1, FIXED_RENTAL 2 and HOURLY_RENTAL 3.
 */
namespace SollaTro.Core.Enums.Rental.Billing;

public enum BillingHistoryType
{
    ALL = 1,
    FIXED_RENTAL = 2,
    HOURLY_RENTAL = 3,
}
