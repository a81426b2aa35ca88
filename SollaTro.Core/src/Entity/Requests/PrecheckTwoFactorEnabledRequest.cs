/*
 * A request that adds no fields to those it inherits from BaseRequest.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class PrecheckTwoFactorEnabledRequest : BaseRequest { }
}
