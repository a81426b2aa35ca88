/*
 * Response holding a list of stake policies in Data.
 */
using SollaTro.Core.Entity.Staking;

namespace SollaTro.Core.Entity.Response.Staking;

public class StakeGetActivePolicyResponse : BaseResponse
{
    public List<StakePolicy> Data { get; set; }
}
