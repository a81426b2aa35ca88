/*
 * Carries a single flag to switch the API token on or off.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class EnableApiTokenRequest : BaseRequest
    {
        public Boolean IsEnable { get; set; }
    }
}
