/*
 * Records one staking position: its campaign, amount, expected earning, period, rate, dates and
 * audit fields. Two computed flags derive the position's state from IsEnded and IsCanceled.
 */
namespace SollaTro.Core.Entity.Staking;

public class StakingHistoryEntity
{
    public Guid Id { get; set; }
    public int CampaignId { get; set; }
    public bool IsEnded { get; set; }
    public bool IsCanceled { get; set; }
    public decimal Amount { get; set; }
    public decimal EstimatedEarning { get; set; }
    public int TimeStaking { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public double InterestRate { get; set; }
    public DateTime CreatedAt { get; set; }
    public string CreatedBy { get; set; }
    public DateTime LastModifiedAt { get; set; }
    public string LastModifiedBy { get; set; }
    /// <summary>
    /// Cancellation wins here: a record that is ended but also canceled does not count as
    /// completed.
    /// </summary>
    public bool IsCompleted => IsEnded && !IsCanceled;
    /// <summary>
    /// A canceled record is neither staking nor completed, whatever IsEnded holds.
    /// </summary>
    public bool IsStaking => !IsEnded && !IsCanceled;
}
