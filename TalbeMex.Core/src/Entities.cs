/*
 * Plain data classes for virtual machines, their commands, backups and snapshots, master images,
 * physical servers, storage, payments, licences and queued email. Most types are settable property
 * bags. The ones that implement IAuditable all carry CreatedAt, CreatedBy, LastModifiedAt and
 * LastModifiedBy. Types point at each other through integer ids such as MachineId, ServerId or
 * MasterImageId rather than through object references. Only a few members hold logic:
 * MachineSessionHistory.From snapshots a Machine into a history row, the two ServesPackage methods
 * match package ids, PaymentInvoiceRecord.ToInvoice turns stored raw fields into a PaymentInvoice
 * with fallbacks, and ServiceCredential.NormalizeHost cuts a share path down to its first segment.
 */
namespace TalbeMex.Core;

/// <summary>
/// Links auto-boot settings to one machine through MachineId. ShutdownAfterMinutes is a plain int
/// with no range check here, so zero or negative values pass through unchanged.
/// </summary>
public sealed class MachineAutoBoot
{
    public int Id { get; set; }
    public int MachineId { get; set; }
    public bool TakeCare { get; set; }
    public bool ShutdownAfterEnable { get; set; }
    public int ShutdownAfterMinutes { get; set; }
    public int Status { get; set; }
    public int Ordering { get; set; }
    public bool Deleted { get; set; }
}

public sealed class MachineBackup : IAuditable
{
    public int Id { get; set; }
    public int MachineId { get; set; }
    public string? ComputerName { get; set; }
    public string? VhdxPath { get; set; }
    public string? BackupVhdxFolder { get; set; }
    public string? BackupPath { get; set; }
    public string? ImageName { get; set; }
    public bool Deleted { get; set; }
    public int Status { get; set; }
    public DateTimeOffset LoadingTime { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}

/// <summary>
/// The four Vhdx* flags are independent booleans, and nothing in this class keeps them consistent
/// with each other or with CommandState. Callers that read them must not assume an ordering is
/// enforced here.
/// </summary>
public sealed class MachineCommand : IAuditable
{
    public int Id { get; set; }
    public int MachineId { get; set; }
    public int ServerId { get; set; }
    public string? CommandName { get; set; }
    public MachineCommandCode CommandCode { get; set; }
    public int CommandState { get; set; }
    public string? CommandData { get; set; }
    public int Priority { get; set; }
    public bool Succeeded { get; set; }
    public bool VhdxTransferring { get; set; }
    public bool VhdxTransferred { get; set; }
    public bool VhdxBackupSucceeded { get; set; }
    public bool VhdxFinalizing { get; set; }
    public bool Deleted { get; set; }
    public bool Pooled { get; set; }
    public int ExecuteCount { get; set; }
    public DateTimeOffset LastExecution { get; set; }
    public DateTimeOffset OsLoadedAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}


public sealed class MachineScheduler : IAuditable
{
    public int Id { get; set; }
    public int MachineId { get; set; }
    public MachineCommandCode CommandCode { get; set; }
    public DateTimeOffset StartAt { get; set; }
    public int Status { get; set; }
    public bool Deleted { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}


public sealed class MachineSessionHistory : IAuditable
{
    public int Id { get; set; }
    public int MachineId { get; set; }
    public int ServerId { get; set; }
    public int MasterImageId { get; set; }
    public string? Name { get; set; }
    public string? ComputerName { get; set; }
    public string? IpAddress { get; set; }
    public string? MacAddress { get; set; }
    public string? ImageName { get; set; }
    public string? VhdxPath { get; set; }
    public string? RemoteAddress { get; set; }
    public int RemotePort { get; set; }
    public DateTimeOffset StartTime { get; set; }
    public DateTimeOffset EndTime { get; set; }
    public long UpTimeSeconds { get; set; }
    public MachineStatus Status { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }

    /// <summary>
    /// Builds a history row from a live machine by reading nineteen of its fields, with machine.Id
    /// going into MachineId. The row's own Id is left at 0. The audit fields come from the machine,
    /// so CreatedAt is the machine's creation time, not the time of this call. A null machine
    /// throws a NullReferenceException at the first member access.
    /// </summary>
    public static MachineSessionHistory From(Machine machine)
    {
        return new MachineSessionHistory
        {
            MachineId = machine.Id,
            ServerId = machine.ServerId,
            MasterImageId = machine.MasterImageId,
            Name = machine.Name,
            ComputerName = machine.ComputerName,
            IpAddress = machine.IpAddress,
            MacAddress = machine.MacAddress,
            ImageName = machine.ImageName,
            VhdxPath = machine.VhdxPath,
            RemoteAddress = machine.RemoteAddress,
            RemotePort = machine.RemotePort,
            StartTime = machine.StartTime,
            EndTime = machine.EndTime,
            UpTimeSeconds = machine.UpTimeSeconds,
            Status = machine.Status,
            CreatedAt = machine.CreatedAt,
            CreatedBy = machine.CreatedBy,
            LastModifiedAt = machine.LastModifiedAt,
            LastModifiedBy = machine.LastModifiedBy
        };
    }
}

public sealed class MachineSettings
{
    public int Id { get; set; }
    public int MachineId { get; set; }
    public string? ComputerName { get; set; }
    public bool AllowDisconnectInternet { get; set; }
    public bool AllowCollectHardware { get; set; }
}

/// <summary>
/// LoadingProgress is a decimal with no bounds check in this class. Name defaults to an empty
/// string rather than null.
/// </summary>
public sealed class MachineSnapshot : IAuditable
{
    public int Id { get; set; }
    public int MachineId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? VhdxPath { get; set; }
    public SnapshotStatus Status { get; set; }
    public bool Deleted { get; set; }
    public decimal LoadingProgress { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}

public sealed class Mainboard : IAuditable
{
    public int Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? Brand { get; set; }
    public bool Deleted { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}

public sealed class MasterImage : IAuditable
{
    public int Id { get; set; }
    public int OperatingSystemId { get; set; }
    public int MainboardId { get; set; }
    public int ServerId { get; set; }
    public int? CategoryId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? SoftwareDetails { get; set; }
    public string? VhdPath { get; set; }
    public string? UbuntuPath { get; set; }
    public string? PackageId { get; set; }
    /// <summary>
    /// Defaults to an empty array so ServesPackage can read Count on a new instance. While the
    /// array is empty, the single PackageId value is the one that gets matched.
    /// </summary>
    public IReadOnlyList<string> PackageIds { get; set; } = Array.Empty<string>();

    /// <summary>
    /// Returns true when this master image lists <paramref name="packageId"/> among its
    /// applications.
    /// </summary>
    public bool ServesPackage(string? packageId)
    {
        // A null, empty or whitespace request never matches, even when PackageId is also blank.
        if (string.IsNullOrWhiteSpace(packageId)) return false;
        // The list takes precedence: once PackageIds has any entry, PackageId is ignored. For
        // example, with PackageIds ["A"] and PackageId "B", a request for "b" returns false.
        if (PackageIds.Count == 0)
        {
            // Both sides are trimmed and compared ordinally without case, so a stored " pkg1 "
            // matches a request for "PKG1". A null PackageId becomes null after ?.Trim() and never
            // equals the non-blank request.
            return string.Equals(PackageId?.Trim(), packageId.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        // Null entries in the list trim to null, so they can never match the non-blank request.
        // One matching entry is enough for the method to return true.
        return PackageIds.Any(id => string.Equals(id?.Trim(), packageId.Trim(), StringComparison.OrdinalIgnoreCase));
    }
    public long ImageLength { get; set; }
    public bool Deleted { get; set; }
    public bool IsBlank { get; set; }
    public bool PoolEnabled { get; set; }
    public string? OsVersion { get; set; }
    public string? OsBuild { get; set; }
    public int PreInstalledId { get; set; }
    public ServiceKind ServiceKind { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}

public sealed class NetworkAdapter
{
    public string Name { get; set; } = string.Empty;
    public string? InterfaceDescription { get; set; }
    public int InterfaceIndex { get; set; }
    public string? MacAddress { get; set; }
    public string? MediaType { get; set; }
    public string? OperationalStatus { get; set; }
    public int LinkSpeed { get; set; }
}

public sealed class NetworkIpAddress
{
    public int InterfaceIndex { get; set; }
    public string? InterfaceAlias { get; set; }
    public string IpAddress { get; set; } = string.Empty;
    public string? AddressFamily { get; set; }
    public int PrefixLength { get; set; }
}

public sealed class OperatingSystemInfo : IAuditable
{
    public int Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool Deleted { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}

/// <summary>
/// As a record, two choices compare equal when all four members are equal, including null OsVersion
/// or OsBuild values.
/// </summary>
public sealed record OperatingSystemChoice(
    int Id,
    string Name,
    string? OsVersion,
    string? OsBuild);

public sealed class Partner
{
    /// <summary>
    /// Equals the default value of an int, so a Partner whose Id was never assigned compares equal
    /// to DefaultId.
    /// </summary>
    public const int DefaultId = 0;
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? CompanyName { get; set; }
    public string? Address { get; set; }
    public string? Phone { get; set; }
    public string? Website { get; set; }
    public DateTimeOffset DeployedAt { get; set; }
    public bool Deleted { get; set; }
}

/// <summary>
/// Stored form of an invoice. Amounts are nullable and status and payment method are raw ints;
/// ToInvoice converts them into the typed PaymentInvoice.
/// </summary>
public sealed class PaymentInvoiceRecord
{
    public string Id { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
    public decimal? AmountToPay { get; set; }
    public decimal? TalbemexPoint { get; set; }
    public decimal? CreditPoint { get; set; }
    public int PaymentStatus { get; set; }
    public string? TransCode { get; set; }
    public string? InvoiceCode { get; set; }
    public string? InvoiceNote { get; set; }
    public long? LastUpdatedTime { get; set; }
    public long? InvoiceDate { get; set; }
    public string? ProviderCode { get; set; }
    public int? PaymentMethodId { get; set; }

    public string? InvoiceId { get; set; }
    public string? InstrumentType { get; set; }

    /// <summary>
    /// Maps each null amount to 0m. PaymentStatus becomes PaymentInvoiceStatus only when
    /// Enum.IsDefined accepts the int; any other value falls back to Pending. PaymentMethodId
    /// follows the same rule but falls back to PaymentMethod.Unknown, and a null id also gives
    /// Unknown. LastUpdatedTime and InvoiceNote are not carried into the result.
    /// </summary>
    public PaymentInvoice ToInvoice()
    {
        // TransCode falls back to InvoiceCode when it is null or empty, and InvoiceCode may itself
        // be null. InvoiceId becomes GatewayReference. InvoiceDate is read as Unix milliseconds,
        // so 1000 yields one second after the epoch. A null, zero or negative InvoiceDate gives a
        // null CreatedAt. A value outside DateTimeOffset's range makes FromUnixTimeMilliseconds
        // throw ArgumentOutOfRangeException.
        return new PaymentInvoice
        {
            Id = Id,
            UserId = UserId,
            AmountToPay = AmountToPay ?? 0m,
            TalbemexPoint = TalbemexPoint ?? 0m,
            CreditPoint = CreditPoint ?? 0m,
            Status = Enum.IsDefined(typeof(PaymentInvoiceStatus), PaymentStatus)
                ? (PaymentInvoiceStatus)PaymentStatus
                : PaymentInvoiceStatus.Pending,
            TransCode = string.IsNullOrEmpty(TransCode) ? InvoiceCode : TransCode,
            ProviderCode = ProviderCode,
            PaymentMethod = PaymentMethodId is { } pm && Enum.IsDefined(typeof(PaymentMethod), pm)
                ? (PaymentMethod)pm
                : PaymentMethod.Unknown,
            GatewayReference = InvoiceId,
            InstrumentType = InstrumentType,
            CreatedAt = InvoiceDate is > 0 ? DateTimeOffset.FromUnixTimeMilliseconds(InvoiceDate.Value) : null
        };
    }
}

public sealed class PhysicalServer : IAuditable
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int MasterImageId { get; set; }
    public string? IpAddress { get; set; }
    public string? MacAddress { get; set; }
    public string? MacAddress2 { get; set; }
    public string? RaspiAddress { get; set; }
    public string? BmcAddress { get; set; }
    public string? BmcMacAddress { get; set; }
    public string? IpV25 { get; set; }
    public string? RemoteAddress { get; set; }
    /// <summary>
    /// RemotePort and LocalPort default to 3389, the standard Remote Desktop port, and SshPort
    /// defaults to 22, the standard SSH port. These defaults apply only when a caller does not
    /// assign the properties.
    /// </summary>
    public int RemotePort { get; set; } = 3389;
    public int LocalPort { get; set; } = 3389;
    public int LocalBootPort { get; set; } = 3387;
    public int SshPort { get; set; } = 22;
    public bool Available { get; set; }
    public bool Deleted { get; set; }
    public bool IsGpu { get; set; }
    public bool Booting { get; set; }
    public string? PackageId { get; set; }
    public IReadOnlyList<string> PackageIds { get; set; } = Array.Empty<string>();

    /// <summary>
    /// Returns true when this server is configured for <paramref name="packageId"/>.
    /// </summary>
    public bool ServesPackage(string? packageId)
    {
        // Applies the same rule as MasterImage.ServesPackage: a blank request returns false, a
        // non-empty PackageIds list overrides PackageId, and values are trimmed and compared
        // ordinally without case.
        if (string.IsNullOrWhiteSpace(packageId)) return false;
        if (PackageIds.Count == 0)
        {
            return string.Equals(PackageId?.Trim(), packageId.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        return PackageIds.Any(id => string.Equals(id?.Trim(), packageId.Trim(), StringComparison.OrdinalIgnoreCase));
    }
    public int PackageType { get; set; }
    public string? UsingUser { get; set; }
    public string? UsingUserId { get; set; }
    public string? Motherboard { get; set; }
    public int ServerStatus { get; set; }
    public string? ServerPosition { get; set; }
    public string? SwitchPort { get; set; }
    public string? SwitchAddress { get; set; }
    public bool UbuntuSupported { get; set; }
    public bool PoolServer { get; set; }
    public bool ServiceServer { get; set; }
    public bool ReadyForBoot { get; set; }
    public bool DeleteServerAfterShutdown { get; set; }
    public OperatingSystemKind OperatingSystem { get; set; }
    public OperatingSystemKind OsSupport { get; set; }
    public bool NvLinkSupported { get; set; }
    public bool Online { get; set; }
    public string? GpuCode { get; set; }
    public bool GpuConfigEnabled { get; set; }
    public string? GpuConfigPath { get; set; }
    public ServerStandbyState? StandbyState { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}

public sealed class SendEmailPostaIdMap
{
    public int Id { get; set; }
    public string? SubjectEventName { get; set; }
    public int? PostaTemplateId { get; set; }
}

public sealed class SendEmailQueue : IAuditable
{
    /// <summary>
    /// Named values for the int Status property below. Because an int defaults to 0, a newly
    /// constructed queue row starts as StatusPending.
    /// </summary>
    public const int StatusPending = 0;
    public const int StatusProcessing = 1;
    public const int StatusSent = 2;
    public const int StatusFailed = 3;

    public string Id { get; set; } = string.Empty;
    public int? PostaTemplateId { get; set; }
    public string? EmailSubject { get; set; }
    public string? SendFrom { get; set; }
    public string? SendTo { get; set; }
    public string? EmailJsonData { get; set; }
    public int Status { get; set; }
    public int RetryCount { get; set; }
    public DateTimeOffset? NextRetryAt { get; set; }
    public string? LastError { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}

public sealed class ServiceCredential : IAuditable
{
    /// <summary>
    /// One known value for AccountType. Other account types are still stored as plain ints.
    /// </summary>
    public const int NasAccountType = 1;

    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string UserName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public int AccountType { get; set; }
    public string? HostAddress { get; set; }
    public bool Deleted { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }

    /// <summary>
    /// Reduces a host or share path to its first segment. Whitespace is trimmed, forward slashes
    /// become backslashes, leading and trailing backslashes are stripped, and the text before the
    /// first remaining backslash is returned. For example, " //host/share/dir " becomes
    /// "host\share\dir" and then "host". Null or whitespace input gives an empty string. Input made
    /// only of slashes trims down to empty, finds no separator, and returns empty. A value with no
    /// separator, such as "host", comes back as it is after trimming.
    /// </summary>
    public static string NormalizeHost(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return string.Empty;

        var normalized = value.Trim().Replace('/', '\\').Trim('\\');
        var separator = normalized.IndexOf('\\');
        return separator < 0 ? normalized : normalized[..separator];
    }
}

public sealed class SoftwareLicense
{
    public string Id { get; set; } = string.Empty;
    public string? LicenseName { get; set; }
    public string? SoftwareName { get; set; }
    public string? PublicIpAddressUsed { get; set; }
    public long? MachineId { get; set; }
    public string? UserId { get; set; }
    public string? ComputerName { get; set; }
    public bool InUse { get; set; }
    public bool Deleted { get; set; }
    public SoftwareLicenseStatus? Status { get; set; }
    public string? EncryptedData { get; set; }
    public string? LicenseMetaData { get; set; }
    public string? BundleWithId { get; set; }
    public bool IsFloatingKey { get; set; }
    public bool IsBundle { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}

/// <summary>
/// Every property is init-only, so an item can be set only in an object initializer and stays
/// unchanged afterwards.
/// </summary>
public sealed class SoftwareXItem
{
    public int Id { get; init; }
    public int ParentId { get; init; }
    public bool IsFolder { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Path { get; init; } = string.Empty;
    public long Size { get; init; }
    public DateTimeOffset? LastModified { get; init; }
    public int Count { get; init; }
}

/// <summary>
/// TotalCapacity and AvailableCapacity are longs with no check in this class that the available
/// amount stays within the total.
/// </summary>
public sealed class StorageNode : IAuditable
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public StorageType StorageType { get; set; }
    public int CacheStorageId { get; set; }
    public string? Description { get; set; }
    public string? IpAddress { get; set; }
    public string? UploadAddress { get; set; }
    public string? MacAddress { get; set; }
    public long TotalCapacity { get; set; }
    public long AvailableCapacity { get; set; }
    public string? SharedDirectory { get; set; }
    public bool IsDefault { get; set; }
    public bool SeparateUpload { get; set; }
    public bool Deleted { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}

/// <summary>
/// Most limits are nullable, so a missing limit can be told apart from zero. MaxStorage is the
/// exception: it is non-nullable and defaults to 0 when unset.
/// </summary>
public sealed class StoragePolicy : IAuditable
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? LabelName { get; set; }
    public int? RechargeMin { get; set; }
    public int? RechargeMax { get; set; }
    public long MaxStorage { get; set; }
    public long? MaxStorageY { get; set; }
    public int? ImageThreshold { get; set; }
    public int? ExpiredDurationS3Output { get; set; }
    public int? UserLevel { get; set; }
    public string? VhdxLocation { get; set; }
    public bool? IsPaid { get; set; }
    public bool? IsPrime { get; set; }
    public int? ImageIdleDayLimit { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}

/// <summary>
/// Both limits are longs, and the names say they are counted in bytes. Nothing here checks their
/// sign.
/// </summary>
public sealed class StorageQuota
{
    public long MaxHomeBytes { get; set; }
    public long MaxSoftwareBytes { get; set; }
}

public sealed class SystemSetting
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? ConfigValue { get; set; }
    public string? Description { get; set; }
}

/// <summary>
/// Unlike PaymentInvoiceRecord, PaymentMethodId is a non-nullable int here, so an unset value reads
/// as 0 rather than null.
/// </summary>
public sealed class TransactionHistory
{
    public string Id { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
    public string? TransactionCode { get; set; }
    public string? PaymentId { get; set; }
    public string? PaymentInvoiceId { get; set; }
    public int TransactionType { get; set; }
    public DateTimeOffset TransactionTime { get; set; }
    public decimal TransactionAmount { get; set; }
    public decimal TransactionAmountExtra { get; set; }
    public decimal Balance { get; set; }
    public TransactionStatus TransactionStatus { get; set; }
    public string? CreatedBy { get; set; }
    public string? TransactionProvider { get; set; }
    public string? ProviderRefId { get; set; }
    public decimal Amount { get; set; }
    public string? CurrentStaff { get; set; }
    public decimal ExtraBalance { get; set; }
    public string? MetaData { get; set; }
    public string? BillingName { get; set; }
    public string? BillingAddress { get; set; }
    public string? BillingPhone { get; set; }
    public string? BillingTaxCode { get; set; }
    public int PaymentMethodId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
    public bool IsRefunded { get; set; }
    public bool Deleted { get; set; }
    public bool ExportInvoiceExpired { get; set; }
}

/// <summary>
/// Ties one job to a machine, a storage node and a command through MachineId, StorageId and
/// CommandId. Progress is tracked in the typed Status, with any text kept in Message.
/// </summary>
public sealed class TransferJob : IAuditable
{
    public int Id { get; set; }
    public string? HangfireJobId { get; set; }
    public int JobTypeId { get; set; }
    public string? JobTypeCode { get; set; }
    public int MachineId { get; set; }
    public int StorageId { get; set; }
    public int CommandId { get; set; }
    public TransferJobStatus Status { get; set; }
    public bool Deleted { get; set; }
    public string? Message { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}
