/*
 * Response that lists software licenses as SoftwareLicenseEntity items, plus its own Error string.
 */
using SollaTro.Core.Entity.Machine;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class SoftwareLicenseViewResponse : BaseResponse
    {
        public string Error { get; set; }
        public List<SoftwareLicenseEntity> Data { get; set; }
    }
}
