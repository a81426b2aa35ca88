/*
 * Response that lists news as NewsEntity items in Data.
 */
using SollaTro.Core.Entity.RentalNews;

using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetListNewsResponse : BaseResponse
    {
        public List<NewsEntity> Data { get; set; }
    }
}
