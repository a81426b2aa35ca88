/*
 * Request to stake an amount for a user under a campaign, with a staking type and an integer
 * staking time.
 */
using SollaTro.Core.Enums.Staking;

namespace SollaTro.Core.Entity.Requests.StakingPoint
{
    public class StakeTransactionRequest : BaseRequest
    {
        public int CampaignId { get; set; }
        public StakingType TypeOfStaking { get; set; }
        public int StakingTime { get; set; }
        public decimal Amount { get; set; }
        public string UserId { get; set; }
    }
}
