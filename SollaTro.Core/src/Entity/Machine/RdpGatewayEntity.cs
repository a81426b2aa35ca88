/*
 * Holds RDP gateway connection details: a domain, a full address, the remote user, a port, the
 * gateway host name and a gateway name code.
 */
namespace SollaTro.Core.Entity.Machine;

public class RdpGatewayEntity
{
    public string Domain { get; set; }

    public string Fulladdress { get; set; }

    public string RemoteUser { get; set; }

    public int Port { get; set; }

    public string Gatewayhostname { get; set; }

    public string GatewayNameCode { get; set; }
}
