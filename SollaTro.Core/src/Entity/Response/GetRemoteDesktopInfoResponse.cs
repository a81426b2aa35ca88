/*
 * Response that lists RDP gateways as RdpGatewayEntity items in Data.
 */
using SollaTro.Core.Entity.Machine;

using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetRemoteDesktopInfoResponse : BaseResponse
    {
        public List<RdpGatewayEntity> Data { get; set; }
    }
}
