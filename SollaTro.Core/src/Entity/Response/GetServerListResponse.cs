/*
 * Response that lists servers as VMServerDto items in Data.
 */
using SollaTro.Core.Dto.News;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetServerListResponse : BaseResponse
    {
        public List<VMServerDto> Data { get; set; }
    }
}
