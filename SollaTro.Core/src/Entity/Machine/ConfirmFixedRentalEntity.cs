/*
 * Carries the confirmation figures for a fixed rental of one machine: its duration, its expiry
 * time as text, and its total cost.
 */
using System.Net.NetworkInformation;

namespace SollaTro.Core.Entity.Machine
{
    public class ConfirmFixedRentalEntity
    {
        public string TotalDuration { get; set; }

        public long MachineId { get; set; }

        public string ExpiredAt { get; set; }

        public double TotalCost { get; set; }
    }
}
