/*
 * Looks up one parameter by its type and name strings.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class GetParamByTypeAndNameRequest : BaseRequest
    {
        public string Type { get; set; }

        public string Name { get; set; }
    }
}
