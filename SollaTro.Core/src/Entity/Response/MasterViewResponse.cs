/*
 * Response that lists masters as MasterEntity items in Data.
 */
using SollaTro.Core.Entity.Rental;

using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class MasterViewResponse : BaseResponse
    {
        public List<MasterEntity> Data { get; set; }
    }
}
