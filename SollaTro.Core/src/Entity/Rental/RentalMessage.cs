/*
 * Carries one rental command or status event for a virtual machine: routing fields, user and
 * machine ids, status, ports, MAC address, uptime and an untyped payload.
 */
using System;

namespace SollaTro.Core.Entity.Rental
{
    public class RentalMessage
    {
        /// <summary>
        /// Stamps CreatedAt with the UTC time of construction; any later assignment, such as by a
        /// deserializer, replaces it.
        /// </summary>
        public RentalMessage()
        {
            this.CreatedAt = DateTime.UtcNow;
        }
        public string ClientId { get; set; }
        public string TopicName { get; set; }
        public string CmdName { get; set; }
        public string UserId { get; set; }
        public int VmServerId { get; set; }
        public int VmMachineId { get; set; }
        public int CommandId { get; set; }
        public int VmMachineStatus { get; set; }
        public int RdpPort { get; set; }
        public string MacAddress { get; set; }
        public double UpTime { get; set; }

        public DateTime CreatedAt { get; set; }
        public string MachineName { get; set; }
        public object Data { get; set; }
    }
}
