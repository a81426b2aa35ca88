/*
 * Image-create request extending BaseCreateImageRequest with a campaign name, a rental period and
 * unit, a machine count and a continue-running flag.
 */
using SollaTro.Core.Enums.Rental;

namespace SollaTro.Core.Entity.Requests;

public class FixedRentalCreateImageRequest : BaseCreateImageRequest
{
    public string CampaignName { get; set; }
    public Period Period { get; set; }
    public int PeriodUnit { get; set; }
    public int NumberMachine { get; set; }
    public bool ContinueRunning { get; set; }
}
