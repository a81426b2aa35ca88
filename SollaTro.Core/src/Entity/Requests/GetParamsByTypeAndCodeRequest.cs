/*
 * Looks up parameters by a type string and a code string.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class GetParamsByTypeAndCodeRequest : BaseRequest
    {
        public string Type { get; set; }

        public string Code { get; set; }
    }
}
