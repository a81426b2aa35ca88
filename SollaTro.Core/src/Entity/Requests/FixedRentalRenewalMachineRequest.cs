/*
 * Renews listed machines for a Period and unit count, with a flag for continuing to run.
 */
using SollaTro.Core.Enums.Rental;

namespace SollaTro.Core.Entity.Requests;

public class FixedRentalRenewalMachineRequest : BaseRequest
{
    public long[] ListMachineId { get; set; }
    public Period Period { get; set; }
    public int PeriodUnit { get; set; }
    public bool ContinueRunning { get; set; }
}
