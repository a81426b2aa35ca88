/*
 * Response that returns a single ImageSizeEntity in Data.
 */
using SollaTro.Core.Entity.Rental;

namespace SollaTro.Core.Entity.Response
{
    public class GetImageSizeResponse : BaseResponse
    {
        public ImageSizeEntity Data { get; set; }
    }
}
