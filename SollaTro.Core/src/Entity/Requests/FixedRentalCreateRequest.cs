/*
 * Starts a fixed rental of a package on listed machines for a Period times PeriodUnit, with a flag
 * for continuing to run.
 */
using SollaTro.Core.Enums.Rental;

namespace SollaTro.Core.Entity.Requests;

public class FixedRentalCreateRequest : BaseRequest
{
    public string CampaignName { get; set; }
    public string PackageId { get; set; }
    public List<long> ListMachineId { get; set; }
    public Period Period { get; set; }
    public int PeriodUnit { get; set; }
    public bool ContinueRunning { get; set; }
}
