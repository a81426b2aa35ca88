/*
 * Staking campaign record: name, minimum amount, created and modified times, and a Deleted flag.
 */
namespace SollaTro.Core.Entity.Staking;

public class StakeCampaign
{
    public int Id { get; set; }
    public string Name { get; set; }
    public decimal MinimumAmount { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime LastModifiedAt { get; set; }
    public bool Deleted { get; set; }
}
