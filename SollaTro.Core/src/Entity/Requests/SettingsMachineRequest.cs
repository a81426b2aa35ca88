/*
 * Machine settings: a new name, internet and hardware flags, and drive letters for input, output
 * and software.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class SettingsMachineRequest : BaseRequest
    {
        public long MachineId { get; set; }

        public string NewName { get; set; }

        public bool IsDisconnectedInternet { get; set; }

        public bool HardwareFixation { get; set; }

        public string InputDriveLetter { get; set; }

        public string OutputDriveLetter { get; set; }

        public string SoftwareDriveLetter { get; set; }

        /// <summary>
        /// Nullable, so unlike the other flags it can be left unset.
        /// </summary>
        public bool? ActionAfterExpiry { get; set; }
    }
}
