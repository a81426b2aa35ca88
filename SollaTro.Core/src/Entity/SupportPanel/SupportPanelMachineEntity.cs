/*
 * Gathers what the support panel shows about one rented machine into settable properties: owner
 * and remote user, status and boot progress, rental and scheduler timing, billing flags, network
 * addresses and ports, package hardware and prices, and Sns and monitoring state. Audit fields
 * come from AuditData. The only logic is five read-only getters at the end, which join IpWan,
 * IpAddress or IpKvm with a port or URL text for display.
 */
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Enums.Rental;
using OperatingSystem = SollaTro.Core.Enums.Rental.OperatingSystem;

namespace SollaTro.Core.Entity.SupportPanel;

public class SupportPanelMachineEntity : AuditData
{
    public string UserId { get; set; }
    public string RemoteUser { get; set; }
    public long Id { get; set; }
    public string Name { get; set; }
    public string NasStorage { get; set; }
    public MachineStatus Status { get; set; }
    public OperatingSystem OperatingSystem { get; set; }
    public string OsVersion { get; set; }
    public string ImageFile { get; set; }
    public bool IsFirstBooted { get; set; }
    public long VhdxLength { get; set; }
    public string VhdxPath { get; set; }
    public BootStepStatus BootStep { get; set; }
    public decimal LoadingProgress { get; set; }
    public string DeviceName { get; set; }
    public string Osbuild { get; set; }
    public bool BootReady { get; set; }
    public bool CanClone { get; set; }
    public DateTime? StartTimeProcessing { get; set; }
    public int Uptime { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
    public bool Billed { get; set; }
    public bool IsHardwareFixation { get; set; }
    public int EstimatedTimeBooting { get; set; }
    public int EstimatedTimeShuttingDown { get; set; }
    public bool IsImageCompressed { get; set; }
    public bool IsDisconnectedInternet { get; set; }
    public bool PackageAvailable { get; set; }
    public bool RentByHour { get; set; }
    public bool RentByFixedRental { get; set; }
    public DateTime? LastActivatedAt { get; set; } //Thoi diem cuoi ghi nhan hoat ong tren may
    public string CampaignName { get; set; }
    public bool IsFixedRental { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public bool ContinueRunning { get; set; }
    public int FixedRentalId { get; set; }
    public int FixedRentalNumberMachine { get; set; }
    public bool SchedulerMachineShutdownMachineEnabled { get; set; }
    public DateTime? SchedulerMachineShutdownMachineStartAt { get; set; }
    /// <summary>
    /// This value is kept as text, so doing any time arithmetic on it requires parsing it first.
    /// </summary>
    public string SchedulerMachineShutdownMachineTimeRemaining { get; set; }
    public string MacAddress { get; set; }
    public string IpAddress { get; set; }
    public string IpWan { get; set; }
    public string IpKvm { get; set; }
    public string ServerId { get; set; }
    public string RemoteAddress { get; set; }
    /// <summary>
    /// RemotePort is paired with IpWan in GetRdpWanText, while RemoteAddress itself is read by none
    /// of the getters here.
    /// </summary>
    public int RemotePort { get; set; }
    /// <summary>
    /// The backup and leased address and port pairs are only stored; no getter here reads them.
    /// </summary>
    public string BackupRemoteAddress { get; set; }
    public int BackupRemotePort { get; set; }
    public string LeasedRemoteAddress { get; set; }
    public int LeasedRemotePort { get; set; }
    /// <summary>
    /// SshPort is text while the remote ports are ints. GetSshWanText appends it as it is, so a
    /// null SshPort leaves a trailing colon.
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
    public bool EnabledGateway { get; set; }
    public bool MacCanUse { get; set; }
    public bool IsSnsCreating { get; set; }
    public bool IsSnsRestoring { get; set; }
    public int SnsCount { get; set; }
    public decimal SnsProgress { get; set; }
    public bool IsProcessMonitor { get; set; }
    public bool SoftwareLicenseEnabled { get; set; }
    public int SoftwareLicenseId { get; set; }
    public bool IsMachineOnline { get; set; }
    public DateTime? DisconnectedTime { get; set; }
    public bool IsConnectedTransferData { get; set; }
    /// <summary>
    /// Interpolation writes a null IpWan as empty. IpWan "host1" with RemotePort 40001 gives
    /// "host1:40001", and a null IpWan gives ":40001".
    /// </summary>
    public string GetRdpWanText => $"{IpWan}:{RemotePort}";
    public string GetSshWanText => IpWan + ":" + SshPort;
    /// <summary>
    /// The local texts use the fixed ports 3389 and 22 rather than RemotePort or SshPort, so
    /// changing those fields never alters these strings.
    /// </summary>
    public string GetRdpLocalText => IpAddress + ":" + 3389;
    public string GetSshLocalText => IpAddress + ":" + 22;
    /// <summary>
    /// IpKvm is inserted unchanged between the https scheme and the /kvm/ path.
    /// </summary>
    public string GetUrlKvm => "https://" + IpKvm + "/kvm/"; 
}
