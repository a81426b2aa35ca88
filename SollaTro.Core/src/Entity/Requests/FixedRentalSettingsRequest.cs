/*
 * Sends a campaign name together with one settings entry for each machine.
 */
using SollaTro.Core.Entity.Machine;

namespace SollaTro.Core.Entity.Requests;

public class FixedRentalSettingsRequest : BaseRequest
{
    public string CampaignName { get; set; }
    public List<FixedRentalSettingsEntity> ListMachineSettings { get; set; }
}
