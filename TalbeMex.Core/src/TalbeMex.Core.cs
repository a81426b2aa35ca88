/*
 * Defines the plain message and snapshot types exchanged with agents and GPU nodes, plus static
 * mappers between the domain entities and those messages. Command data usually flows one way:
 * AgentCommandPayload.From flattens a MachineCommand, a Machine and an optional AgentImageContext
 * into a CommandMessage. ToImage and ToGuest then project that message into a MachineImageSnapshot
 * or a GuestMachineSnapshot, filling defaults where status or port is zero. FromMachine builds a
 * guest snapshot straight from the entity without the message. GpuNodeStatus converts to and from
 * PhysicalServer, and DemoFarm supplies fixed identifiers and temp-folder disk paths for a demo
 * setup.
 */
using System.Text.Json.Serialization;

namespace TalbeMex.Core;

/// <summary>
/// Fixed identifiers and names for a single demo server and machine; the two disk paths sit in one
/// shared folder under the user's temp directory.
/// </summary>
public static class DemoFarm
{
    public const int ServerId = 99;
    public const int MachineId = 1;
    public const string MacAddress = "aa:bb:cc:dd:ee:99";
    public const string PackageId = "demo";
    public const string ServerName = "demo-gpu-99";
    public const string MachineName = "demo-machine-1";

    /// <summary>
    /// Recomputed on every read from Path.GetTempPath, so it follows the current temp directory
    /// rather than a value captured at startup.
    /// </summary>
    public static string VhdxPath =>
        Path.Combine(Path.GetTempPath(), "talbemex-demo", "m1.vhdx");
    public static string LocalVhdxPath =>
        Path.Combine(Path.GetTempPath(), "talbemex-demo", "client.vhdx");

    /// <summary>
    /// Creates the demo folder and writes a fixed four-byte content only when the file is absent,
    /// so an existing file is left untouched; returns the path. LocalVhdxPath is neither created
    /// nor written here.
    /// </summary>
    public static string EnsureVhdx()
    {
        var p = VhdxPath;
        // CreateDirectory does nothing when the folder already exists. The null-forgiving operator
        // relies on VhdxPath always having a parent folder, which holds because it is combined
        // from the temp path.
        Directory.CreateDirectory(Path.GetDirectoryName(p)!);
        if (!File.Exists(p)) File.WriteAllBytes(p, "IRND"u8.ToArray());
        return p;
    }
}

/// <summary>
/// Extra per-command data that From cannot read from the Machine. Empty is one shared instance; its
/// init-only properties cannot be reassigned, so sharing it does not leak changes between callers.
/// </summary>
public sealed record AgentImageContext
{
    public static AgentImageContext Empty { get; } = new();

    public PhysicalServer? Server { get; init; }
    public string? OsVersion { get; init; }
    public string? LastSessionMac { get; init; }
    public bool SeparateUpload { get; init; }
    public int CacheStorageId { get; init; }
}

public static class AgentCommandPayload
{
    /// <summary>
    /// Throws ArgumentNullException for a null command or machine. A null context becomes Empty, so
    /// OsVersion, GPU config and LastSessionMac come out null or false and CacheStorageId is 0.
    /// ServerId takes the command's value only when it is positive, else the machine's. A null
    /// macAddress falls back to machine.MacAddress, and a null ImageName falls back to
    /// machine.Name. PublishedAt is stamped with the UTC time of the call.
    /// </summary>
    public static CommandMessage From(
        MachineCommand command,
        Machine machine,
        string name,
        string macAddress,
        string? imagePath = null,
        string? masterVhdPath = null,
        AgentImageContext? context = null)
    {
        ArgumentNullException.ThrowIfNull(command);
        ArgumentNullException.ThrowIfNull(machine);
        context ??= AgentImageContext.Empty;

        // Takes the first non-blank path in this order. For example, imagePath "  " and a null
        // machine.DownloadPath give machine.VhdxPath. If all three are blank the result is null.
        var downloadPath = FirstPath(imagePath, machine.DownloadPath, machine.VhdxPath);
        return new CommandMessage
        {
            CommandId = command.Id, CommandName = name, CommandCode = command.CommandCode,
            MachineId = machine.Id, ServerId = command.ServerId > 0 ? command.ServerId : machine.ServerId,
            ComputerName = machine.ComputerName, MacAddress = macAddress ?? machine.MacAddress,
            UserId = machine.UserId, ImageName = machine.ImageName ?? machine.Name,
            VhdxPath = machine.VhdxPath, DownloadPath = downloadPath,
            VhdxPathBackup = machine.VhdxPathBackup, VhdxPathBackup2 = machine.VhdxPathBackup2,
            VhdxParentPath = machine.VhdxParentPath, MasterVhdPath = masterVhdPath,
            Initialized = machine.Initialized, CanClone = machine.CanClone, Deleted = machine.Deleted,
            OperatingSystem = machine.OperatingSystem, Status = machine.Status,
            RemoteUser = machine.RemoteUser, RemotePassword = machine.RemotePassword,
            DomainMember = machine.DomainMember, LocalPort = machine.LocalPort,
            CloneActivated = machine.CloneActivated, Pooled = machine.Pooled,
            InternetDisabled = machine.InternetDisabled,
            InputDriveLetter = machine.InputDriveLetter, OutputDriveLetter = machine.OutputDriveLetter,
            SoftwareDriveLetter = machine.SoftwareDriveLetter, UserShutdown = machine.UserShutdown,
            OsVersion = context.OsVersion,
            GpuConfigEnabled = context.Server?.GpuConfigEnabled ?? false,
            GpuConfigPath = context.Server?.GpuConfigPath,
            LastSessionMac = context.LastSessionMac,
            SeparateUpload = context.SeparateUpload, CacheStorageId = context.CacheStorageId,
            PublishedAt = DateTimeOffset.UtcNow
        };
    }

    /// <summary>
    /// Copies the disk and image fields but drops remote credentials, port and drive letters. A
    /// Status of 0 counts as unset and is replaced by fallbackStatus. When that is also null,
    /// GetValueOrDefault yields the enum's zero value, so Status stays 0. PresenceKnown is left
    /// false.
    /// </summary>
    public static MachineImageSnapshot ToImage(CommandMessage message, MachineStatus? fallbackStatus = null)
    {
        ArgumentNullException.ThrowIfNull(message);
        return new MachineImageSnapshot
        {
            MachineId = message.MachineId, ServerId = message.ServerId, CommandId = message.CommandId,
            ComputerName = message.ComputerName, MacAddress = message.MacAddress, UserId = message.UserId,
            ImageName = message.ImageName, VhdxPath = message.VhdxPath,
            DownloadPath = message.DownloadPath, VhdxPathBackup = message.VhdxPathBackup,
            VhdxPathBackup2 = message.VhdxPathBackup2, VhdxParentPath = message.VhdxParentPath,
            MasterVhdPath = message.MasterVhdPath, Initialized = message.Initialized,
            CanClone = message.CanClone, Deleted = message.Deleted,
            OperatingSystem = message.OperatingSystem, OsVersion = message.OsVersion,
            Status = (int)message.Status == 0 ? fallbackStatus.GetValueOrDefault() : message.Status,
            UserShutdown = message.UserShutdown, Pooled = message.Pooled,
            GpuConfigPath = message.GpuConfigPath,
            GpuConfigEnabled = message.GpuConfigEnabled,
            LastSessionMac = message.LastSessionMac,
            SeparateUpload = message.SeparateUpload,
            CacheStorageId = message.CacheStorageId
        };
    }

    /// <summary>
    /// Copies the connection and user fields but no disk paths. A LocalPort of 0 or less becomes
    /// 3389, and a Status of 0 becomes Running. UserName, HomeDirectory, GpuCount and UserCode keep
    /// their defaults because the message does not carry them.
    /// </summary>
    public static GuestMachineSnapshot ToGuest(CommandMessage message)
    {
        ArgumentNullException.ThrowIfNull(message);
        return new GuestMachineSnapshot
        {
            MachineId = message.MachineId, ServerId = message.ServerId,
            ImageName = message.ImageName, OperatingSystem = message.OperatingSystem,
            ComputerName = message.ComputerName, MacAddress = message.MacAddress,
            RemoteUser = message.RemoteUser, RemotePassword = message.RemotePassword,
            UserId = message.UserId, DomainMember = message.DomainMember,
            LocalPort = message.LocalPort > 0 ? message.LocalPort : 3389,
            CloneActivated = message.CloneActivated, Pooled = message.Pooled,
            InternetDisabled = message.InternetDisabled,
            InputDriveLetter = message.InputDriveLetter, OutputDriveLetter = message.OutputDriveLetter,
            SoftwareDriveLetter = message.SoftwareDriveLetter, Initialized = message.Initialized,
            UserShutdown = message.UserShutdown,
            Status = (int)message.Status == 0 ? MachineStatus.Running : message.Status
        };
    }

    /// <summary>
    /// True only for a positive MachineId with at least one non-blank path among VhdxPath,
    /// DownloadPath, VhdxParentPath and MasterVhdPath. The backup paths do not count: MachineId 5
    /// with only VhdxPathBackup set gives false.
    /// </summary>
    public static bool HasImage(CommandMessage message) =>
        message.MachineId > 0 && (!string.IsNullOrWhiteSpace(message.VhdxPath)
            || !string.IsNullOrWhiteSpace(message.DownloadPath)
            || !string.IsNullOrWhiteSpace(message.VhdxParentPath)
            || !string.IsNullOrWhiteSpace(message.MasterVhdPath));

    /// <summary>
    /// Unlike ToGuest, this sets UserName and copies Status exactly as stored, with no Running
    /// default for 0. The port rule is the same: 0 or less becomes 3389.
    /// </summary>
    public static GuestMachineSnapshot FromMachine(Machine machine) =>
        new()
        {
            MachineId = machine.Id,
            ServerId = machine.ServerId,
            ImageName = machine.ImageName,
            OperatingSystem = machine.OperatingSystem,
            ComputerName = machine.ComputerName,
            MacAddress = machine.MacAddress,
            RemoteUser = machine.RemoteUser,
            RemotePassword = machine.RemotePassword,
            UserId = machine.UserId,
            UserName = machine.UserName,
            DomainMember = machine.DomainMember,
            Pooled = machine.Pooled,
            InternetDisabled = machine.InternetDisabled,
            InputDriveLetter = machine.InputDriveLetter,
            OutputDriveLetter = machine.OutputDriveLetter,
            SoftwareDriveLetter = machine.SoftwareDriveLetter,
            Initialized = machine.Initialized,
            LocalPort = machine.LocalPort > 0 ? machine.LocalPort : 3389,
            CloneActivated = machine.CloneActivated,
            UserShutdown = machine.UserShutdown,
            Status = machine.Status
        };

    /// <summary>
    /// Whitespace-only strings are skipped like null. Returns null when every entry is blank or the
    /// array is empty.
    /// </summary>
    private static string? FirstPath(params string?[] paths) => paths.FirstOrDefault(p => !string.IsNullOrWhiteSpace(p));
}

/// <summary>
/// Carries both a single MacAddress and an optional MacAddresses array, along with two separate
/// readiness flags and a timestamp.
/// </summary>
public sealed class AgentHeartbeat
{
    public int MachineId { get; init; }
    public int ServerId { get; init; }
    public string? MacAddress { get; init; }
    public string[]? MacAddresses { get; init; }
    public bool BootAgentReady { get; init; }
    public bool OsOnline { get; init; }
    public DateTimeOffset At { get; init; }
}

/// <summary>
/// Flat command payload built by AgentCommandPayload.From. All properties are init-only, so a
/// message cannot change after construction.
/// </summary>
public sealed class CommandMessage
{
    public int CommandId { get; init; }
    public string? CommandName { get; init; }
    public int MachineId { get; init; }
    public int ServerId { get; init; }
    public string? ComputerName { get; init; }
    public string? MacAddress { get; init; }
    public string? UserId { get; init; }
    public MachineCommandCode CommandCode { get; init; }
    public string? ImageName { get; init; }
    public string? VhdxPath { get; init; }
    public string? DownloadPath { get; init; }
    public string? VhdxPathBackup { get; init; }
    public string? VhdxPathBackup2 { get; init; }
    public string? VhdxParentPath { get; init; }
    public string? MasterVhdPath { get; init; }
    public bool Initialized { get; init; }
    public bool CanClone { get; init; }
    public bool Deleted { get; init; }
    public OperatingSystemKind OperatingSystem { get; init; }
    public string? OsVersion { get; init; }
    /// <summary>
    /// A value whose integer form is 0 is treated as unset by ToImage and ToGuest, which substitute
    /// their own default.
    /// </summary>
    public MachineStatus Status { get; init; }
    public string? RemoteUser { get; init; }
    public string? RemotePassword { get; init; }
    public bool DomainMember { get; init; }
    /// <summary>
    /// 0 means unset; the guest snapshot mappers turn any value of 0 or less into 3389.
    /// </summary>
    public int LocalPort { get; init; }
    public bool CloneActivated { get; init; }
    public bool Pooled { get; init; }
    public bool InternetDisabled { get; init; }
    public string? InputDriveLetter { get; init; }
    public string? OutputDriveLetter { get; init; }
    public string? SoftwareDriveLetter { get; init; }
    public string? GpuConfigPath { get; init; }
    public bool GpuConfigEnabled { get; init; }
    public string? LastSessionMac { get; init; }
    public bool SeparateUpload { get; init; }
    public int CacheStorageId { get; init; }
    public bool UserShutdown { get; init; }
    /// <summary>
    /// Set by From to the UTC time the message object was built.
    /// </summary>
    public DateTimeOffset PublishedAt { get; init; }
}

/// <summary>
/// Progress report for a disk sync job, with the bytes transferred and separate byte totals for two
/// disks.
/// </summary>
public sealed class DiskSyncProgressMessage
{
    public int JobId { get; init; }
    public string? UserId { get; init; }
    public string? UserName { get; init; }
    public SyncStep Step { get; init; }
    public SyncJobStatus Status { get; init; }
    public string? Log { get; init; }
    public long BytesTransferred { get; init; }
    public long DiskZBytes { get; init; }
    public long DiskYBytes { get; init; }
}

public sealed class DiskSyncJobMessage
{
    public int JobId { get; init; }
}

public sealed class DiskSyncCancelMessage
{
    public int JobId { get; init; }
}

public sealed class S3PathItem
{
    public string? Path { get; init; }
}
public sealed class S3DeleteObject
{
    public string? Key { get; init; }
}
/// <summary>
/// Objects starts as an empty list, so a manifest built without an initializer can be enumerated
/// and appended to at once.
/// </summary>
public sealed class S3DeleteManifest
{
    public List<S3DeleteObject> Objects { get; init; } = [];
}

/// <summary>
/// Snapshot of a physical server's state plus hardware figures that PhysicalServer does not hold.
/// </summary>
public sealed class GpuNodeStatus
{
    public int ServerId { get; init; }
    public string? Name { get; init; }
    public string? PackageId { get; init; }
    /// <summary>
    /// Defaults to an empty list, so readers see no packages rather than null when it is not set.
    /// </summary>
    public IReadOnlyList<string> PackageIds { get; init; } = [];
    public string? MacAddress { get; init; }
    public string? IpAddress { get; init; }
    public string? BmcAddress { get; init; }
    public bool Available { get; init; }
    public bool ReadyForBoot { get; init; }
    public bool PoolServer { get; init; }
    public bool Deleted { get; init; }
    public OperatingSystemKind OsSupport { get; init; }
    public ServerStandbyState? StandbyState { get; init; }
    public long RamBytes { get; init; }
    public int GpuCount { get; init; }
    public double? GpuTemperatureCelsius { get; init; }
    public DateTimeOffset At { get; init; }

    /// <summary>
    /// Copies the identity and state fields from the server. RAM, GPU count and temperature come
    /// only from the arguments, defaulting to 0, 0 and null, and the timestamp is supplied by the
    /// caller, not read from the clock.
    /// </summary>
    public static GpuNodeStatus From(PhysicalServer server, DateTimeOffset at, long ramBytes = 0,
        int gpuCount = 0, double? temperature = null) => new()
    {
        ServerId = server.Id, Name = server.Name, PackageId = server.PackageId,
        PackageIds = server.PackageIds, MacAddress = server.MacAddress,
        IpAddress = server.IpAddress, BmcAddress = server.BmcAddress,
        Available = server.Available, ReadyForBoot = server.ReadyForBoot,
        PoolServer = server.PoolServer, Deleted = server.Deleted,
        OsSupport = server.OsSupport, StandbyState = server.StandbyState,
        RamBytes = ramBytes, GpuCount = gpuCount, GpuTemperatureCelsius = temperature,
        At = at
    };

    /// <summary>
    /// Inverse of From for the server fields only. A null Name becomes an empty string, while
    /// RamBytes, GpuCount, GpuTemperatureCelsius and At are dropped.
    /// </summary>
    public PhysicalServer ToServer() => new()
    {
        Id = ServerId, Name = Name ?? string.Empty, PackageId = PackageId,
        PackageIds = PackageIds, MacAddress = MacAddress, IpAddress = IpAddress,
        BmcAddress = BmcAddress, Available = Available, ReadyForBoot = ReadyForBoot,
        PoolServer = PoolServer, Deleted = Deleted, OsSupport = OsSupport,
        StandbyState = StandbyState
    };
}

/// <summary>
/// Guest-facing view of a machine. MacAddress, RemotePassword, CloneActivated and Status have
/// setters, so they can change after construction while the other properties cannot.
/// </summary>
public sealed class GuestMachineSnapshot
{
    public int MachineId { get; init; }
    public int ServerId { get; init; }
    public string? ImageName { get; init; }
    public OperatingSystemKind OperatingSystem { get; init; }
    public string? ComputerName { get; init; }
    public string? MacAddress { get; set; }
    public string? RemoteUser { get; init; }
    public string? RemotePassword { get; set; }
    public string? UserId { get; init; }
    public bool DomainMember { get; init; }
    public bool Pooled { get; init; }
    public bool InternetDisabled { get; init; }
    public string? InputDriveLetter { get; init; }
    public string? OutputDriveLetter { get; init; }
    public string? SoftwareDriveLetter { get; init; }
    public bool Initialized { get; init; }
    public int GpuCount { get; init; }
    public string? HomeDirectory { get; init; }
    public string? UserName { get; init; }
    public int UserCode { get; init; }
    /// <summary>
    /// Defaults to 3389 when an initializer leaves it out. Both mappers set it explicitly anyway,
    /// applying the same 3389 fallback for values of 0 or less.
    /// </summary>
    public int LocalPort { get; init; } = 3389;
    public bool CloneActivated { get; set; }
    public bool UserShutdown { get; init; }
    public MachineStatus Status { get; set; }
}

/// <summary>
/// Readiness flags for a guest machine, keeping both a stored and a current machine name so the two
/// can be compared.
/// </summary>
public sealed class GuestReadyIssues
{
    public int MachineId { get; init; }
    public string? MachineName { get; init; }
    public string? MachineNameCurrent { get; init; }
    public bool IsRemoteReady { get; init; }
    public bool IsValidGpu { get; init; }
    public bool IsGpuReady { get; init; }
}

/// <summary>
/// Result of an image job. VhdxLength is nullable, so a missing length stays distinct from a
/// zero-byte file.
/// </summary>
public sealed class ImageJobResultMessage
{
    public int JobId { get; init; }
    public int MachineId { get; init; }
    public int CommandId { get; init; }
    public string? JobTypeCode { get; init; }
    public bool Succeeded { get; init; }
    public string? ErrorCode { get; init; }
    public string? ErrorMessage { get; init; }
    public string? DestinationPath { get; init; }
    public long? VhdxLength { get; init; }
}

/// <summary>
/// Image-side view produced by ToImage. Status, UserShutdown and PresenceKnown have setters so they
/// can be updated after mapping; ToImage never sets PresenceKnown, so it starts false.
/// </summary>
public sealed class MachineImageSnapshot
{
    public int MachineId { get; init; }
    public int ServerId { get; init; }
    public int CommandId { get; init; }
    public string? ComputerName { get; init; }
    public string? MacAddress { get; init; }
    public string? UserId { get; init; }
    public string? ImageName { get; init; }
    public string? VhdxPath { get; init; }
    public string? DownloadPath { get; init; }
    public string? VhdxPathBackup { get; init; }
    public string? VhdxPathBackup2 { get; init; }
    public string? VhdxParentPath { get; init; }
    public string? MasterVhdPath { get; init; }
    public bool Pooled { get; init; }
    public bool Initialized { get; init; }
    public bool CanClone { get; init; }
    public bool Deleted { get; init; }
    public OperatingSystemKind OperatingSystem { get; init; }
    public string? OsVersion { get; init; }
    public MachineStatus Status { get; set; }
    public bool UserShutdown { get; set; }
    public bool PresenceKnown { get; set; }
    public string? GpuConfigPath { get; init; }
    public bool GpuConfigEnabled { get; init; }
    public string? LastSessionMac { get; init; }
    public bool SeparateUpload { get; init; }
    public int CacheStorageId { get; init; }
}
