/*
 * Response whose Data is a single double balance.
 */
namespace SollaTro.Core.Entity.Response.Staking;

public class StakeGetBalanceStakingResponse : BaseResponse
{
    public double Data { get; set; }
}
