/*
 * Request for staking active times, given a staking type and a decimal amount.
 */
using SollaTro.Core.Enums.Staking;

namespace SollaTro.Core.Entity.Requests.StakingPoint
{
    public class GetActiveTimeRequest : BaseRequest
    {
        public StakingType StakingType { get; set; }

        public decimal Amount { get; set; }
    }
}
