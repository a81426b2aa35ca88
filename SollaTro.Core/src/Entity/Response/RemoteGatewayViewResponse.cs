/*
 * Response holding a list of gateway status entities in Data.
 */
using SollaTro.Core.Entity.Machine;

namespace SollaTro.Core.Entity.Response;

public class RemoteGatewayViewResponse : BaseResponse
{
    public List<GatewayStatusEntity> Data { get; set; }
}
