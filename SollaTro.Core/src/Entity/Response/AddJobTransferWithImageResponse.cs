/*
 * Response that returns a single integer in Data, alongside the inherited status fields.
 */
namespace SollaTro.Core.Entity.Response
{
    public class AddJobTransferWithImageResponse : BaseResponse
    {
        public int Data { get; set; }
    }
}
