/*
 * Response that lists operating systems as OperatingSystemEntity items in Data.
 */
using SollaTro.Core.Entity.Rental;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class OperatingSystemViewResponse : BaseResponse
    {
        public List<OperatingSystemEntity> Data { get; set; }
    }
}
