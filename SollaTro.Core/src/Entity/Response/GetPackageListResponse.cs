/*
 * Response that lists VM packages as VmPackage items in Data.
 */
using SollaTro.Core.Entity.Package;

using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetPackageListResponse : BaseResponse
    {
        public List<VmPackage> Data { get; set; }
    }
}
