/*
 * Sort keys for billing history, numbered 1 to 3.
 */
namespace SollaTro.Core.Enums.Rental.Billing;

public enum BillingHistoryOrderBy
{
    TYPE = 1,
    POINT_USED,
    CREATED_AT
}
