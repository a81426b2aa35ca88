/*
 * Response holding a list of stake campaigns in Data.
 */
using SollaTro.Core.Entity.Staking;

namespace SollaTro.Core.Entity.Response.Staking;

public class StakeCampaignResponse : BaseResponse
{
    public List<StakeCampaign> Data { get; set; }
}
