/*
 * Response that lists mounting images as MountingImageEntity items in Data.
 */
using SollaTro.Core.Entity.Sync;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetMountingImageResponse : BaseResponse
    {
        public List<MountingImageEntity> Data { get; set; }
    }
}
