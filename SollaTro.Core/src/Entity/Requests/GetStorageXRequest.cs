/*
 * Carries the single path string this request is made for.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class GetStorageXRequest : BaseRequest
    {
        public string Path { get; set; }
    }
}
