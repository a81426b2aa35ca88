/*
 * A plain record of one network adapter's identity and state. Most of its status fields are held
 * as text rather than typed values, so callers compare and parse strings themselves.
 * InterfaceIndex also appears on NetworkIpAddress, so addresses can be matched to an adapter by
 * that number.
 */
using SollaTro.Core.Enums.SupportPanel;

namespace SollaTro.Core.Entity.Network
{
    public class NetworkAdapter
    {
        public string Name { get; set; }

        public string InterfaceDescription { get; set; }

        public int InterfaceIndex { get; set; }

        public string MacAddress { get; set; }

        public string IPAddress { get; set; }

        public string MediaType { get; set; }

        public string PhysicalMediaType { get; set; }

        public string InterfaceOperationalStatus { get; set; }

        public string AdminStatus { get; set; }

        public int LinkSpeed { get; set; }

        public string MediaConnectionState { get; set; }

        public string ConnectorPresent { get; set; }

        public string DriverInformation { get; set; }
    }
}
