/*
 * Port check response that returns its single integer result in Data.
 */
namespace SollaTro.Core.Entity.Response
{
    public class CheckPortReponse : BaseResponse
    {
        public int Data { get; set; }
    }
}
