/*
 * Response that returns the valid MAC addresses as a list of strings.
 */
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetValidMacAddressResponse : BaseResponse
    {
        public List<string> Data { get; set; }
    }
}
