/*
 * Plain record of one staking rule: interest rate, staking type, amount bounds and month count.
 */
namespace SollaTro.Core.Entity.Staking;

public class StakePolicy
{
    public double InterestRate { get; set; }
    public int TypeOfStaking { get; set; }
    public decimal FromAmount { get; set; }
    public decimal LimitToAmount { get; set; }
    public int NumberOfMonth { get; set; }
}
