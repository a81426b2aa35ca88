/*
 * Plain data for one staking option: campaign, staked amount, term and earnings. No setter raises
 * change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SollaTro.Core.Dto.StakingPoint
{
    public class StakingPointDto : ObservableObject
    {
        public int CampaignId { get; set; }
        public int AmountStaking { get; set; }
        public int NumberMonth { get; set; }
        public string NumberMonthText { get; set; }
        public double PercentPerMonth { get; set; }
        public double EarnPerMonth { get; set; }
        public double EarnTotal { get; set; }
    }
}
