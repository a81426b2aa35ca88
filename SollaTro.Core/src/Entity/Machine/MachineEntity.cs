/*
 * MachineEntity is a flat record of one rented machine. It covers owner and identity, status and
 * boot progress, rental and billing figures, network endpoints and credentials, package hardware
 * details and prices, and snapshot and monitoring flags. MachineSupportEntity adds image and
 * storage paths, plus read-only properties that turn those values into connection strings, a KVM
 * URL, an image extension, a NAS root and an image file name. The computed properties only read
 * fields on the same instance and change nothing.
 */
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Enums.Rental;

namespace SollaTro.Core.Entity.Machine;

public class MachineEntity : AuditData
{
    public string UserId { get; set; }

    public long Id { get; set; }

    public string Name { get; set; }

    public string DeviceName { get; set; }

    public string ComputerName { get; set; }

    /// <summary>
    /// Status holds a MachineStatus, the same enum that the MachineConditions arrays group into
    /// named sets.
    /// </summary>
    public MachineStatus Status { get; set; }

    /// <summary>
    /// The type is written out in full so that it resolves to the rental enum and not to
    /// System.OperatingSystem or this property's own name. The getters in MachineSupportEntity
    /// compare this value against UBUNTU and WINDOWS.
    /// </summary>
    public Core.Enums.Rental.OperatingSystem OperatingSystem { get; set; }

    public string OsVersion { get; set; }

    public string Osbuild { get; set; }

    public bool BootReady { get; set; }

    public bool CanClone { get; set; }

    public DateTime? StartTimeProcessing { get; set; }

    public int Uptime { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public bool Billed { get; set; }

    public bool HardwareFixation { get; set; }

    public string InputDriveLetter { get; set; }

    public string OutputDriveLetter { get; set; }

    public string SoftwareDriveLetter { get; set; }

    public long VhdxLength { get; set; }

    public BootStepStatus BootStep { get; set; }

    public decimal LoadingProgress { get; set; }

    public int EstimatedTimeBooting { get; set; }

    public int EstimatedTimeShuttingDown { get; set; }

    public bool IsImageCompressed { get; set; }

    public bool IsDisconnectedInternet { get; set; }

    public bool IsDomainMember { get; set; }

    public bool PackageAvailable { get; set; }

    public bool RentByHour { get; set; }

    public bool RentByFixedRental { get; set; }

    public DateTime? LastActivatedAt { get; set; }

    public string CampaignName { get; set; }

    public bool FixedRental { get; set; }

    public DateTime? StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public bool ContinueRunning { get; set; }

    public int FixedRentalId { get; set; }

    public int FixedRentalNumberMachine { get; set; }

    public decimal? FixedRentalSpent { get; set; }

    public decimal? CashbackAmount { get; set; }

    public int PendingRentalPeriod { get; set; }

    public int PendingRentalUnits { get; set; }

    public bool SchedulerMachineShutdownMachineEnabled { get; set; }

    public DateTime? SchedulerMachineShutdownMachineStartAt { get; set; }

    public string SchedulerMachineShutdownMachineTimeRemaining { get; set; }

    public string MacAddress { get; set; }

    public string IpAddress { get; set; }

    public string RemoteUser { get; set; }

    public string RemotePassword { get; set; }

    public string ServerId { get; set; }

    public string RemoteAddress { get; set; }

    public int RemotePort { get; set; }

    public int LocalPort { get; set; }

    public string BackupRemoteAddress { get; set; }

    public int BackupRemotePort { get; set; }

    public string LeasedRemoteAddress { get; set; }

    public int LeasedRemotePort { get; set; }

    /// <summary>
    /// SshPort is a string and is joined into GetSshWanText unchanged. The local SSH text ignores
    /// it and uses port 22.
    /// </summary>
    public string SshPort { get; set; }

    public string ServerGateway { get; set; }

    public ServiceType ServiceType { get; set; }

    public string PackageId { get; set; }

    public int NumberCard { get; set; }

    public string PackageName { get; set; }

    public string PackageDescription { get; set; }

    public string DetailGraphic { get; set; }

    public string DetailChipset { get; set; }

    public string DetailMemory { get; set; }

    public string DetailStorage { get; set; }

    public string MasterName { get; set; }

    public string MasterDescription { get; set; }

    public decimal Tflops { get; set; }

    public string Microarchitecture { get; set; }

    public bool IsPaidToBoot { get; set; }

    public decimal TotalRechargeBoot { get; set; }

    public decimal PriceHour { get; set; }

    public decimal PriceDay { get; set; }

    public decimal PriceWeek { get; set; }

    public decimal PriceMonth { get; set; }

    public decimal PriceSixHour { get; set; }

    public decimal PriceThreeHour { get; set; }

    public decimal MinimumCreate { get; set; }

    public decimal MinimumBoot { get; set; }

    public bool EnabledGateway { get; set; }

    public bool MacCanUse { get; set; }

    public bool IsSnsCreating { get; set; }

    public bool IsSnsRestoring { get; set; }

    public int SnsCount { get; set; }

    public decimal SnsProgress { get; set; }

    public bool IsProcessMonitor { get; set; }

    public bool IsParsecActived { get; set; }

    public bool SoftwareLicenseEnabled { get; set; }

    public int SoftwareLicenseId { get; set; }

    public bool IsMachineOnline { get; set; }

    public DateTime? DisconnectedTime { get; set; }

    public bool IsConnectedTransferData { get; set; }

    public bool HaveCommandShutdown { get; set; }

    public bool IsDemo { get; set; }

    public long DemoRemainingSeconds { get; set; }
}

public class MachineSupportEntity : MachineEntity
{
    public string ImageName { get; set; }
    public bool Initialized { get; set; }
    public string IpKvm { get; set; }
    public string VhdxPath { get; set; }
    public string VhdxPathBackup { get; set; }
    public string VhdxPathBackup2 { get; set; }
    public string DownloadPath { get; set; }
    public bool IsSupportNvlink { get; set; }
    /// <summary>
    /// This is plain concatenation: RemoteAddress A and RemotePort 3389 give "A:3389". A null
    /// address adds nothing, which leaves ":3389".
    /// </summary>
    public string GetRdpWanText => RemoteAddress + ":" + RemotePort;
    public string GetSshWanText => RemoteAddress + ":" + SshPort;
    public string GetRdpLocalText => IpAddress + ":" + LocalPort;
    /// <summary>
    /// The local SSH text always uses the fixed port 22, whatever SshPort holds.
    /// </summary>
    public string GetSshLocalText => IpAddress + ":22";
    /// <summary>
    /// IpKvm is placed between an https scheme and a /kvm/ path with no escaping or check for empty
    /// values.
    /// </summary>
    public string GetUrlKvm => "https://" + IpKvm + "/kvm/";

    /// <summary>
    /// Returns "disk" only for UBUNTU and "vhdx" for every other OperatingSystem value.
    /// </summary>
    public string GetExtImage
    {
        get
        {
            var ext = "vhdx";
            if (OperatingSystem == Core.Enums.Rental.OperatingSystem.UBUNTU)
                ext = "disk";
            return ext;
        }
    }

    /// <summary>
    /// The enum member name comes first, then OsVersion: WINDOWS with OsVersion "11" gives "WINDOWS
    /// 11".
    /// </summary>
    public string GetOperatingSystemText => $"{OperatingSystem} {OsVersion}";

    /// <summary>
    /// The search starts at index 2 so it skips a leading pair of backslashes. It returns
    /// everything before the next backslash: "\\srv\vol\m1.vhdx" finds the backslash at index 5 and
    /// returns "\\srv". A path with no backslash after its first two characters gives -1, and
    /// Substring then throws ArgumentOutOfRangeException. A null or empty path returns "None".
    /// </summary>
    public string GetNasStorage
    {
        get
        {
            if (!string.IsNullOrEmpty(VhdxPath))
            {
                var index = VhdxPath.IndexOf("\\", 2);
                return VhdxPath.Substring(0, index);
            }

            return "None";
        }
    }

    /// <summary>
    /// ImageName "base" gives "base.vhdx" on WINDOWS and "base.ubimg" on UBUNTU. An empty ImageName
    /// or any other operating system falls through to "None".
    /// </summary>
    public string GetImageFileNameText
    {
        get
        {
            if (!string.IsNullOrEmpty(ImageName))
            {
                if (OperatingSystem == Core.Enums.Rental.OperatingSystem.WINDOWS)
                    return ImageName + ".vhdx";
                if (OperatingSystem == Core.Enums.Rental.OperatingSystem.UBUNTU)
                    return ImageName + ".ubimg";
            }

            return "None";
        }
    }
}
