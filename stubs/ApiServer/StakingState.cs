// Part of the backend stand-in (see Program.cs): the staking campaigns and periods a test adds, and the
// stakes users make from their own balance. No reward is paid here.
namespace ApiServer;

public sealed record StakeCampaign(int Id, string Name, decimal MinimumAmount, DateTime CreatedAt);

/// <summary>A staking period: its months and yearly rate in percent.</summary>
public sealed record StakePolicy(int NumberOfMonth, double InterestRate);

public sealed class Stake
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public int UserId { get; init; }
    public int CampaignId { get; init; }
    public decimal Amount { get; init; }
    public double InterestRate { get; init; }
    public int Months { get; init; }
    public DateTime StartDate { get; init; } = DateTime.UtcNow;
    public DateTime EndDate => StartDate.AddMonths(Months);
    public bool IsCanceled { get; set; }
    public bool IsEnded => IsCanceled || DateTime.UtcNow >= EndDate;
}

public sealed class StakingState
{
    public List<StakeCampaign> Campaigns { get; } = [];
    public List<StakePolicy> Policies { get; } = [];
    public List<Stake> Stakes { get; } = [];
}
