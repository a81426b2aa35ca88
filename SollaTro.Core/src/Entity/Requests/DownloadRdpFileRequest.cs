/*
 * Request pairing a machine's long id with a gateway id string.
 */
namespace SollaTro.Core.Entity.Requests;

public class DownloadRdpFileRequest : BaseRequest
{
    public long MachineId { get; set; }
    public string GatewayId { get; set; }
}
