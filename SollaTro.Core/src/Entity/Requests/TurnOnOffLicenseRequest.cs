/*
 * Switches a software license selection on or off for a machine given by int id.
 */
using SollaTro.Core.Enums.Rental;


namespace SollaTro.Core.Entity.Requests
{
    public class TurnOnOffLicenseRequest : BaseRequest
    {
        public int MachineId { get; set; }

        public TurnOnOffLicSelected SoftwareLicenseId { get; set; }

        public bool Enabled { get; set; }
    }
}
