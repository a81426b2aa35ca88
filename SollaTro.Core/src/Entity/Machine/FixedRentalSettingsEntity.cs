/*
 * Stores one machine's fixed-rental choices: whether the machine keeps running, and whether and
 * for what Period the rental renews automatically.
 */
using SollaTro.Core.Enums.Rental;

namespace SollaTro.Core.Entity.Machine
{
    public class FixedRentalSettingsEntity
    {
        public long MachineId { get; set; }

        public bool ContinueRunning { get; set; }

        public bool AutomaticallyRenewal { get; set; }

        public Period AutomaticallyRenewalPeriod { get; set; }
    }
}
