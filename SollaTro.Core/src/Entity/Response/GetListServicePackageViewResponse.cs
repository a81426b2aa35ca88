/*
 * Response that lists service packages as ServicePackageViewEntity items in Data.
 */
using SollaTro.Core.Entity.Rental;

using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetListServicePackageViewResponse : BaseResponse
    {
        public List<ServicePackageViewEntity> Data { get; set; }
    }
}
