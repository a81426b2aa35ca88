/*
 * Renews one fixed rental, chosen by integer id, for a Period and unit count.
 */
using SollaTro.Core.Enums.Rental;

namespace SollaTro.Core.Entity.Requests;

public class FixedRentalRenewalRequest : BaseRequest
{
    public int FixedRentalId { get; set; }
    public Period Period { get; set; }
    public int PeriodUnit { get; set; }
}
