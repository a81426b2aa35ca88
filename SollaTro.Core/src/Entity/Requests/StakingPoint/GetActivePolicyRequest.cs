/*
 * Request for the active staking policy; carries only BaseRequest fields.
 */
namespace SollaTro.Core.Entity.Requests.StakingPoint
{
    public class GetActivePolicyRequest : BaseRequest
    {
    }
}
