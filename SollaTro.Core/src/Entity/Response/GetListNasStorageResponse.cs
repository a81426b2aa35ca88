/*
 * Response that lists storage entries as ImageStorage items in Data.
 */
using SollaTro.Core.Entity.Storage;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetListNasStorageResponse : BaseResponse
    {
        public List<ImageStorage> Data { get; set; }
    }
}
