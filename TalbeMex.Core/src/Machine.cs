/*
 * A mutable, audited record of one virtual machine together with a few methods that manage its
 * boot and usage lifecycle. BeginNewBootSession clears the timing and progress fields, and
 * CloseUsageSession later turns StartTime and EndTime into UpTimeSeconds. Both methods rely on
 * HasUsageInstant to tell a recorded instant from an unset one. ImagePathCandidates returns the
 * disk image paths that are filled in, in a fixed order of preference.
 */
namespace TalbeMex.Core;

public sealed class Machine : IAuditable
{
    public int Id { get; set; }
    public int ServerId { get; set; }
    public int MasterImageId { get; set; }
    public int? ParentMachineId { get; set; }
    public int PoolMachineId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? MacAddress { get; set; }
    public string? ImageName { get; set; }
    public string? TargetName { get; set; }
    public string? VhdxParentPath { get; set; }
    public string? VhdxPath { get; set; }
    public string? VhdxPathBackup { get; set; }
    public string? VhdxPathBackup2 { get; set; }
    public long VhdxLength { get; set; }
    public string? SharedVhdxFolder { get; set; }
    public string? BackupVhdxFolder { get; set; }
    public string? DownloadPath { get; set; }
    public string? IpAddress { get; set; }
    public string? RemoteAddress { get; set; }
    public string? RemoteUser { get; set; }
    public string? RemotePassword { get; set; }
    public int RemotePort { get; set; }
    public int RemoteSshPort { get; set; }
    public int LocalPort { get; set; }
    public DateTimeOffset StartTime { get; set; }
    public DateTimeOffset EndTime { get; set; }
    public long UpTimeSeconds { get; set; }
    public MachineStatus Status { get; set; }
    public bool Deleted { get; set; }
    public DateTimeOffset? UserDeletedAt { get; set; }
    public DateTimeOffset LastActivatedAt { get; set; }
    public DateTimeOffset LoadingTime { get; set; }
    public string? UserId { get; set; }
    public string? UserName { get; set; }
    public bool Billed { get; set; }
    public bool BootAfterReady { get; set; }
    public bool BootReady { get; set; }
    public bool UserShutdown { get; set; }
    public string? ComputerName { get; set; }
    public string? PackageId { get; set; }
    public string? PackageName { get; set; }
    public string? MasterImageName { get; set; }
    public bool FixedMac { get; set; }
    public int SoftwareLicenseId { get; set; }
    public bool SoftwareLicenseEnabled { get; set; }
    public bool SchedulerShutdownEnabled { get; set; }
    public DateTimeOffset? SchedulerShutdownStartAt { get; set; }
    public bool FixedRental { get; set; }
    public bool ContinueRunning { get; set; }
    public OperatingSystemKind OperatingSystem { get; set; }
    public string? OsVersion { get; set; }
    public ServiceKind ServiceKind { get; set; }
    public bool Pooled { get; set; }
    public bool Initialized { get; set; }
    public bool Online { get; set; }
    public bool CanClone { get; set; }
    public bool CloneActivated { get; set; }
    public PoolStatus PoolStatus { get; set; }
    public DateTimeOffset LastHeartbeatAt { get; set; }
    public string? Motherboard { get; set; }
    public MachineCommandCode CommandCode { get; set; }
    public BootStep BootStep { get; set; }
    public int LoadingProgress { get; set; }
    public DateTimeOffset? FixedRentalStartTime { get; set; }
    public DateTimeOffset? FixedRentalEndTime { get; set; }
    public BillingPeriod PendingRentalPeriod { get; set; }
    public int PendingRentalUnits { get; set; }
    public bool DomainMember { get; set; }
    public bool InternetDisabled { get; set; }
    public string? InputDriveLetter { get; set; }
    public string? OutputDriveLetter { get; set; }
    public string? SoftwareDriveLetter { get; set; }
    public decimal? PackageMinimumBoot { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }

    /// <summary>
    /// Copies five fields into a summary, which is a snapshot that won't follow later changes to
    /// this machine.
    /// </summary>
    public MachineSummary ToSummary()
    {
        return new MachineSummary(Id, Name, Status, OperatingSystem, IpAddress);
    }

    /// <summary>
    /// Resets the machine to Starting and clears StartTime and EndTime to default. After that,
    /// CloseUsageSession returns false until something sets StartTime again.
    /// </summary>
    public void BeginNewBootSession()
    {
        Status = MachineStatus.Starting;
        UserShutdown = false;
        Online = false;
        StartTime = default;
        EndTime = default;
        UpTimeSeconds = 0;
        LoadingProgress = 0;
        BootStep = BootStep.Initialize;
        LoadingTime = DateTimeOffset.UtcNow;

        // A fixed rental keeps its Billed flag across reboots; every other machine is marked
        // unbilled again for the new session.
        if (!FixedRental)
        {
            Billed = false;
        }
    }

    /// <summary>
    /// Closes the session only when a start is recorded and no end is recorded yet, so a second
    /// call returns false and the first result stays in place.
    /// </summary>
    public bool CloseUsageSession(DateTimeOffset at)
    {
        if (!HasUsageInstant(StartTime) || HasUsageInstant(EndTime))
        {
            return false;
        }

        // An end earlier than the start is clamped to the start, which gives an uptime of 0 rather
        // than a negative value.
        EndTime = at < StartTime ? StartTime : at;
        // The cast truncates fractional seconds: a start at 10:00:00 and an end at 10:00:30.7 give
        // 30.
        UpTimeSeconds = (long)Math.Max(0, (EndTime - StartTime).TotalSeconds);
        return true;
    }

    /// <summary>
    /// Treats default(DateTimeOffset), and any other instant in year 1, as unset.
    /// </summary>
    public static bool HasUsageInstant(DateTimeOffset value) => value != default && value.Year > 1;

    /// <summary>
    /// Yields lazily, reading each property only when enumeration reaches it. Blank or whitespace
    /// paths are skipped, duplicates are not removed, and the sequence is empty when every path is
    /// blank.
    /// </summary>
    public IEnumerable<string> ImagePathCandidates()
    {
        if (!string.IsNullOrWhiteSpace(VhdxPath)) yield return VhdxPath;
        if (!string.IsNullOrWhiteSpace(DownloadPath)) yield return DownloadPath;
        if (!string.IsNullOrWhiteSpace(VhdxPathBackup)) yield return VhdxPathBackup;
        if (!string.IsNullOrWhiteSpace(VhdxPathBackup2)) yield return VhdxPathBackup2;
    }
}
