/*
 * Four on or off flags, one per email category, sent to update email preferences.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class EmailSettingsModifyRequest : BaseRequest
    {
        public bool Billing { get; set; }

        public bool MachineStatus { get; set; }

        public bool Promotion { get; set; }

        public bool Advertisement { get; set; }
    }
}
