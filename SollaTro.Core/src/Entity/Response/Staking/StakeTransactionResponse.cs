/*
 * Response adding no fields to BaseResponse.
 */
namespace SollaTro.Core.Entity.Response.Staking;

public class StakeTransactionResponse : BaseResponse
{
}
