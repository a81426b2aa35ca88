/*
 * Response that lists detected change items as DetectChangeItemEntity objects in Data.
 */
using SollaTro.Core.Entity.Sync;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetDetectChangeItemResponse : BaseResponse
    {
        public List<DetectChangeItemEntity> Data { get; set; }
    }
}
