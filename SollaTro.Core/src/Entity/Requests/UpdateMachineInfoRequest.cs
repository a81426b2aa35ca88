/*
 * Machine record for an update: names, package, server ids, hardware and internet flags, status,
 * and network and remote addresses.
 */
using SollaTro.Core.Enums.Rental;


namespace SollaTro.Core.Entity.Requests
{
    public class UpdateMachineInfoRequest : BaseRequest
    {
        public long MachineId { get; set; }

        public string? Name { get; set; }

        public string? ComputerName { get; set; }

        public string? PackageId { get; set; }

        public int ServerId { get; set; }

        public bool HardwareFixation { get; set; }

        public bool DisconnectedInternet { get; set; }

        public MachineStatus Status { get; set; }

        /// <summary>
        /// Nullable strings, so any address can be omitted.
        /// </summary>
        public string? IpAddress { get; set; }

        public string? MacAddress { get; set; }

        public string? RemoteAddress { get; set; }

        /// <summary>
        /// Plain ints, so an unset port or id arrives as 0 rather than null.
        /// </summary>
        public int RemotePort { get; set; }

        public int VmServerId { get; set; }

        public int VmMasterId { get; set; }
    }
}
