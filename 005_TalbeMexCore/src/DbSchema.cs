using System.Collections.Concurrent;
using System.Reflection;

namespace TalbeMex.Core;

/// <summary>
/// PostgreSQL table and column mapping for the persisted entities. Each entity lists
/// its table, its key, its soft-delete column if it has one, and the column behind
/// every mapped property.
/// </summary>
public static class DbSchema
{
    /// <summary>
    /// The generic form only adds the class constraint. Lookup is by exact type, so a subclass of a
    /// registered entity is not found.
    /// </summary>
    public static DbTable For<T>() where T : class
        => For(typeof(T));

    /// <summary>
    /// Callers that can handle a missing mapping should use TryGet, because this method treats it
    /// as a programming error.
    /// </summary>
    public static DbTable For(Type entityType)
    {
        // Checked first so a null type gives ArgumentNullException, not a failure from the
        // dictionary lookup.
        ArgumentNullException.ThrowIfNull(entityType);

        if (!Tables.TryGetValue(entityType, out var table))
        {
            // The message names the entity and this class so the missing registration can be found
            // directly.
            throw new InvalidOperationException(
                $"No PostgreSQL table is registered for {entityType.Name}. Add it in {nameof(DbSchema)}.");
        }

        return table;
    }

    /// <summary>
    /// Returns false with table set to null when the type is unregistered. The ! only silences the
    /// nullable warning, so callers must check the result before using table. A null entityType is
    /// not guarded here as it is in For.
    /// </summary>
    public static bool TryGet(Type entityType, out DbTable table)
        => Tables.TryGetValue(entityType, out table!);

    /// <summary>
    /// Each read builds a new list, so callers get a snapshot that later changes to the map don't
    /// touch. The order comes from ConcurrentDictionary enumeration and is not registration order.
    /// </summary>
    public static IReadOnlyCollection<DbTable> All => Tables.Values.ToList();

    private static ConcurrentDictionary<Type, DbTable> CreateTables()
    {
        // Filled once during type initialization and only read after that.
        var map = new ConcurrentDictionary<Type, DbTable>();

        // — Machine aggregate / fleet —
        Add<Machine>(map, "VM_MACHINE", nameof(Machine.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Machine.Id), "ID"),
            (nameof(Machine.ServerId), "VM_SERVER_ID"),
            (nameof(Machine.MasterImageId), "VM_MASTER_ID"),
            (nameof(Machine.ParentMachineId), "PARENT_MACHINE_ID"),
            (nameof(Machine.Name), "NAME"),
            (nameof(Machine.Description), "DESCRIPTION"),
            (nameof(Machine.MacAddress), "MAC_ADDRESS"),
            (nameof(Machine.ImageName), "IMAGE_NAME"),
            (nameof(Machine.TargetName), "TARGET_NAME"),
            (nameof(Machine.VhdxParentPath), "VHDX_PARENT_PATH"),
            (nameof(Machine.VhdxPath), "VHDX_PATH"),
            (nameof(Machine.VhdxPathBackup), "VHDX_PATH_BACKUP"),
            (nameof(Machine.VhdxPathBackup2), "VHDX_PATH_BACKUP2"),
            (nameof(Machine.VhdxLength), "VHDX_LENGTH"),
            (nameof(Machine.SharedVhdxFolder), "VHDX_SHARED_FOLDER"),
            (nameof(Machine.BackupVhdxFolder), "VHDX_BACKUP_FOLDER"),
            (nameof(Machine.DownloadPath), "DOWNLOAD_PATH"),
            (nameof(Machine.IpAddress), "IP_ADDRESS"),
            (nameof(Machine.RemoteAddress), "REMOTE_ADDRESS"),
            (nameof(Machine.RemoteUser), "REMOTE_USER"),
            (nameof(Machine.RemotePassword), "REMOTE_PASSWORD"),
            (nameof(Machine.RemotePort), "REMOTE_PORT"),
            (nameof(Machine.LocalPort), "LOCAL_PORT"),
            (nameof(Machine.StartTime), "START_TIME"),
            (nameof(Machine.EndTime), "END_TIME"),
            (nameof(Machine.UpTimeSeconds), "UP_TIME"),
            (nameof(Machine.Status), "STATUS"),
            (nameof(Machine.Deleted), "DELETED"),
            (nameof(Machine.UserDeletedAt), "USER_DELETED_AT"),
            (nameof(Machine.LastActivatedAt), "LAST_ACTIVATED_AT"),
            (nameof(Machine.LoadingTime), "LOADING_TIME"),
            (nameof(Machine.UserId), "USER_ID"),
            (nameof(Machine.Billed), "BILLED"),
            (nameof(Machine.BootReady), "BOOT_READY"),
            (nameof(Machine.UserShutdown), "USER_SHUTDOWN"),
            (nameof(Machine.ComputerName), "COMPUTER_NAME"),
            (nameof(Machine.PackageName), "PACKAGE_NAME"),
            (nameof(Machine.FixedMac), "FIXED_MAC"),
            (nameof(Machine.SoftwareLicenseId), "SOFTWARE_LICENSE_ID"),
            (nameof(Machine.SoftwareLicenseEnabled), "SOFTWARE_LICENSE_ENABLED"),
            (nameof(Machine.FixedRental), "FIXED_RENTAL"),
            (nameof(Machine.OperatingSystem), "OPERATING_SYSTEM"),
            (nameof(Machine.OsVersion), "OS_VERSION"),
            (nameof(Machine.ServiceKind), "SERVICE_TYPE"),
            (nameof(Machine.Pooled), "POOLLED"),
            (nameof(Machine.Initialized), "INITIALIZED"),
            (nameof(Machine.Online), "MACHINE_ONLINE"),
            (nameof(Machine.PoolStatus), "POOL_STATUS"),
            (nameof(Machine.BootStep), "BOOT_STEP"),
            (nameof(Machine.LoadingProgress), "LOADING_PROGRESS"),
            (nameof(Machine.DomainMember), "IS_DOMAIN_MEMBER"),
            (nameof(Machine.InternetDisabled), "IS_DISCONNECTED_INTERNET"),
            (nameof(Machine.InputDriveLetter), "INPUT_DRIVE_LETTER"),
            (nameof(Machine.OutputDriveLetter), "OUTPUT_DRIVE_LETTER"),
            (nameof(Machine.SoftwareDriveLetter), "SOFTWARE_DRIVE_LETTER"),
            (nameof(Machine.LastHeartbeatAt), "LAST_MACHINE_ONLINE_AT"),
            (nameof(Machine.CreatedAt), "CREATED_AT"),
            (nameof(Machine.CreatedBy), "CREATED_BY"),
            (nameof(Machine.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Machine.LastModifiedBy), "LAST_MODIFIED_BY"));

        // As with every table here, identity is false, so the key value is expected to come from
        // the caller, not from a database-generated identity.
        Add<PhysicalServer>(map, "VM_SERVER", nameof(PhysicalServer.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(PhysicalServer.Id), "ID"),
            (nameof(PhysicalServer.Name), "NAME"),
            (nameof(PhysicalServer.IpAddress), "IP_ADDRESS"),
            (nameof(PhysicalServer.MacAddress), "MAC_ADDRESS"),
            (nameof(PhysicalServer.MacAddress2), "MAC_ADDRESS_2"),
            (nameof(PhysicalServer.RaspiAddress), "RASPI_ADDRESS"),
            (nameof(PhysicalServer.BmcAddress), "BMC_ADDRESS"),
            (nameof(PhysicalServer.BmcMacAddress), "BMC_MAC_ADDRESS"),
            (nameof(PhysicalServer.IpV25), "IP_V25"),
            (nameof(PhysicalServer.RemoteAddress), "REMOTE_ADDRESS"),
            (nameof(PhysicalServer.RemotePort), "REMOTE_PORT"),
            (nameof(PhysicalServer.LocalPort), "LOCAL_PORT"),
            (nameof(PhysicalServer.LocalBootPort), "LOCAL_BOOT_PORT"),
            (nameof(PhysicalServer.SshPort), "SSH_PORT"),
            (nameof(PhysicalServer.Available), "AVAILABLE"),
            (nameof(PhysicalServer.Deleted), "DELETED"),
            (nameof(PhysicalServer.IsGpu), "IS_GPU"),
            (nameof(PhysicalServer.Booting), "BOOTING"),
            (nameof(PhysicalServer.PackageId), "PACK_ID"),
            (nameof(PhysicalServer.PackageType), "PACK_TYPE"),
            (nameof(PhysicalServer.UsingUser), "USER_NAME"),
            (nameof(PhysicalServer.Motherboard), "MOTHERBOARD"),
            (nameof(PhysicalServer.ServerPosition), "LOCATION"),
            (nameof(PhysicalServer.SwitchPort), "SWITCH_PORT"),
            (nameof(PhysicalServer.UbuntuSupported), "UBUNTU_SUPPORT"),
            (nameof(PhysicalServer.PoolServer), "IS_POOL_SERVER"),
            (nameof(PhysicalServer.ServiceServer), "IS_SERVICE_SERVER"),
            (nameof(PhysicalServer.ReadyForBoot), "READY_FOR_BOOT"),
            (nameof(PhysicalServer.DeleteServerAfterShutdown), "DELETE_AFTER_SHUTDOWN"),
            (nameof(PhysicalServer.OsSupport), "OS_SUPPORT"),
            (nameof(PhysicalServer.NvLinkSupported), "IS_NVLINK_SUPPORT"),
            (nameof(PhysicalServer.Online), "IS_ONLINE"),
            (nameof(PhysicalServer.GpuConfigEnabled), "IS_GPU_CONFIG_ENABLED"),
            (nameof(PhysicalServer.GpuConfigPath), "GPU_CONFIG_PATH"),
            (nameof(PhysicalServer.CreatedAt), "CREATED_AT"),
            (nameof(PhysicalServer.CreatedBy), "CREATED_BY"),
            (nameof(PhysicalServer.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(PhysicalServer.LastModifiedBy), "LAST_MODIFIED_BY"));

        Add<MasterImage>(map, "VM_MASTER", nameof(MasterImage.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(MasterImage.Id), "ID"),
            (nameof(MasterImage.OperatingSystemId), "RENTAL_OPERATING_SYSTEM_ID"),
            (nameof(MasterImage.MainboardId), "RENTAL_MAINBOARD_ID"),
            (nameof(MasterImage.ServerId), "VM_SERVER_ID"),
            (nameof(MasterImage.CategoryId), "RENTAL_CATEGORY_ID"),
            (nameof(MasterImage.Name), "NAME"),
            (nameof(MasterImage.Description), "DESCRIPTION"),
            (nameof(MasterImage.SoftwareDetails), "SOFTWARE_DETAILS"),
            (nameof(MasterImage.VhdPath), "VHD_PATH"),
            (nameof(MasterImage.UbuntuPath), "UBUNTU_PATH"),
            (nameof(MasterImage.PackageId), "PACK_ID"),
            (nameof(MasterImage.ImageLength), "IMAGE_LENGTH"),
            (nameof(MasterImage.Deleted), "DELETED"),
            (nameof(MasterImage.IsBlank), "IS_BLANK"),
            (nameof(MasterImage.PoolEnabled), "IS_POOL_ENABLED"),
            (nameof(MasterImage.OsVersion), "OS_VERSION"),
            (nameof(MasterImage.OsBuild), "OS_BUILD"),
            (nameof(MasterImage.PreInstalledId), "PRE_INSTALLED_ID"),
            (nameof(MasterImage.ServiceKind), "SERVICE_TYPE"),
            (nameof(MasterImage.CreatedAt), "CREATED_AT"),
            (nameof(MasterImage.CreatedBy), "CREATED_BY"),
            (nameof(MasterImage.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(MasterImage.LastModifiedBy), "LAST_MODIFIED_BY"));

        // GpuCount is read from NUMBER_CARD, NodeCount from NUMBER_NODE, and PackageId elsewhere
        // in this file maps to PACK_ID.
        Add<GpuPackage>(map, "RENTAL_SERVICE_PACK", nameof(GpuPackage.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(GpuPackage.Id), "ID"),
            (nameof(GpuPackage.Ordered), "ORDERED"),
            (nameof(GpuPackage.ServiceKind), "SERVICE_TYPE"),
            (nameof(GpuPackage.GpuCount), "NUMBER_CARD"),
            (nameof(GpuPackage.PackageType), "PACK_TYPE"),
            (nameof(GpuPackage.NodeCount), "NUMBER_NODE"),
            (nameof(GpuPackage.DefaultStorageId), "DEFAULT_STORAGE_ID"),
            (nameof(GpuPackage.Pricing), "PRICING"),
            (nameof(GpuPackage.MinimumCreate), "MINIMUM_CREATE"),
            (nameof(GpuPackage.MinimumBoot), "MINIMUM_BOOT"),
            (nameof(GpuPackage.PricingMonth), "PRICING_MONTH"),
            (nameof(GpuPackage.Tflops), "TFLOPS"),
            (nameof(GpuPackage.Name), "NAME"),
            (nameof(GpuPackage.Description), "DESCRIPTION"),
            (nameof(GpuPackage.ImageUrl), "IMAGE_URL"),
            (nameof(GpuPackage.PricingUnit), "PRICING_UNIT"),
            (nameof(GpuPackage.GpuCode), "GPU_CODE"),
            (nameof(GpuPackage.Cpu), "DETAIL_CPU"),
            (nameof(GpuPackage.Memory), "DETAIL_MEMORY"),
            (nameof(GpuPackage.Storage), "DETAIL_STORAGE"),
            (nameof(GpuPackage.MicroArchitecture), "MICROARCHITECTURE"),
            (nameof(GpuPackage.SupportedSoftware), "SUPPORT_SOFTWARE"),
            (nameof(GpuPackage.Deleted), "DELETED"),
            (nameof(GpuPackage.NvLink), "NVLINK"),
            (nameof(GpuPackage.CanCreate), "CAN_CREATED"),
            (nameof(GpuPackage.CanBoot), "CAN_BOOT"),
            (nameof(GpuPackage.PoolEnabled), "IS_POOL_ENABLED"),
            (nameof(GpuPackage.StructuredName), "STRUCTURED_NAME"),
            (nameof(GpuPackage.DetailGraphic), "DETAIL_GRAPHIC"),
            (nameof(GpuPackage.DetailSupport), "DETAIL_SUPPORT"),
            (nameof(GpuPackage.NvLinkInstalled), "IS_NVLINK_INSTALLED"),
            (nameof(GpuPackage.PartnerId), "PARTNER_ID"));

        // — Accounts / billing —
        Add<Account>(map, "USERS", nameof(Account.Id), "id", identity: false, deleted: "deleted",
            (nameof(Account.Id), "id"),
            (nameof(Account.UserCode), "user_code"),
            (nameof(Account.Level), "level_id"),
            (nameof(Account.Status), "status"),
            (nameof(Account.PartnerId), "partner_id"),
            (nameof(Account.International), "international"),
            (nameof(Account.UserName), "user_name"),
            (nameof(Account.AffiliateId), "affiliate_id"),
            (nameof(Account.Email), "email"),
            (nameof(Account.FullName), "full_name"),
            (nameof(Account.Role), "user_role"),
            (nameof(Account.HomeDirectory), "home_directory"),
            (nameof(Account.FolderUserCreated), "folder_user_created"),
            (nameof(Account.DomainAccountCreated), "domain_account_created"),
            (nameof(Account.IsPrime), "is_prime"),
            (nameof(Account.TimeZone), "timezone"),
            (nameof(Account.EmailContactSynced), "email_contact_synced"),
            (nameof(Account.Deleted), "deleted"),
            (nameof(Account.CreatedAt), "register_timestamp"),
            (nameof(Account.CreatedBy), "created_by"),
            (nameof(Account.LastModifiedBy), "updated_by"));

        // deleted: null means this table has no soft-delete column. Add then sets HasDeleted to
        // false, and DeletedColumn still holds "DELETED" only as a placeholder.
        Add<Wallet>(map, "USER_RENTAL_WALLET", nameof(Wallet.Id), "ID", identity: false, deleted: null,
            (nameof(Wallet.Id), "ID"),
            (nameof(Wallet.UserId), "USER_ID"),
            (nameof(Wallet.Balance), "BALANCE"),
            (nameof(Wallet.ExtraBalance), "EXTRA_BALANCE"),
            (nameof(Wallet.WarningTime), "WARNING_TIME"),
            (nameof(Wallet.LowBalanceWarningStatus), "LOW_VAL_STATUS_WARNING"),
            (nameof(Wallet.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Wallet.LastModifiedBy), "LAST_MODIFIED_BY"));

        // The key is the user id, so there is at most one counter row per user. Unlike most
        // tables, the column names here use the same mixed casing as the property names.
        Add<UsersCounter>(map, "USERS_COUNTER", nameof(UsersCounter.UserId), "UserId", identity: false, deleted: null,
            (nameof(UsersCounter.UserId), "UserId"),
            (nameof(UsersCounter.RechargeTime), "RechargeTime"),
            (nameof(UsersCounter.RechargeTotalAmount), "RechargeTotalAmount"),
            (nameof(UsersCounter.SpentCharged), "SpentCharged"),
            (nameof(UsersCounter.SuspiciousBlocked), "SuspiciousBlocked"),
            (nameof(UsersCounter.TotalSpentTimeInSecond), "TotalSpentTimeInSecond"),
            (nameof(UsersCounter.TotalNonRevenueAmount), "TotalNonRevenueAmount"));

        // Charge amounts are read from TRANS_CHARGED and CREDIT_POINT_CHARGED. The table has no
        // soft-delete column, so rows are removed outright if deleted.
        Add<Billing>(map, "RENTAL_BILLING", nameof(Billing.Id), "ID", identity: false, deleted: null,
            (nameof(Billing.Id), "ID"),
            (nameof(Billing.UserId), "USER_ID"),
            (nameof(Billing.MachineId), "MACHINE_ID"),
            (nameof(Billing.StartedAt), "START_TIME"),
            (nameof(Billing.EndedAt), "END_TIME"),
            (nameof(Billing.UpTimeSeconds), "UP_TIME"),
            (nameof(Billing.AmountCharged), "TRANS_CHARGED"),
            (nameof(Billing.BonusPointCharged), "CREDIT_POINT_CHARGED"),
            (nameof(Billing.TransactedAt), "TRANS_AT"),
            (nameof(Billing.Balance), "BALANCE"),
            (nameof(Billing.ExtraBalance), "EXTRA_BALANCE"),
            (nameof(Billing.Price), "PRICE"),
            (nameof(Billing.FixedRental), "FIXED_RENTAL"),
            (nameof(Billing.Period), "PERIOD"),
            (nameof(Billing.PackageId), "VM_PACKAGE_ID"),
            (nameof(Billing.BillingName), "BILLING_NAME"),
            (nameof(Billing.BillingAddress), "BILLING_ADDRESS"),
            (nameof(Billing.BillingPhone), "BILLING_PHONE"),
            (nameof(Billing.BillingTaxCode), "BILLING_TAX_CODE"),
            (nameof(Billing.CurrentStaff), "CURRENT_STAFF"),
            (nameof(Billing.ContinueRunning), "CONTINUE_RUNNING"));

        // LedgerEntry's key property is TransactionId, not Id. It maps to the same ID column that
        // TransactionHistory reads through its Id property. It maps only a subset of that table's
        // columns.
        Add<LedgerEntry>(map, "TRANSACTION_HISTORY", nameof(LedgerEntry.TransactionId), "ID", identity: false, deleted: "DELETED",
            (nameof(LedgerEntry.TransactionId), "ID"),
            (nameof(LedgerEntry.UserId), "USER_ID"),
            (nameof(LedgerEntry.PaymentInvoiceId), "PAYMENT_INVOICE_ID"),
            (nameof(LedgerEntry.Type), "TRANSACTION_TYPE"),
            (nameof(LedgerEntry.Status), "TRANSACTION_STATUS"),
            (nameof(LedgerEntry.Amount), "AMOUNT"),
            (nameof(LedgerEntry.BalanceAfter), "BALANCE"),
            (nameof(LedgerEntry.Detail), "META_DATA"),
            (nameof(LedgerEntry.CreatedAt), "CREATED_AT"),
            (nameof(LedgerEntry.UpdatedAt), "LAST_MODIFIED_AT"));

        // This registers a second entity on TRANSACTION_HISTORY, the same table as LedgerEntry
        // above. Both work because the map is keyed by entity type, not by table name. All will
        // list the table twice, and anything that groups by table name must expect that.
        Add<TransactionHistory>(map, "TRANSACTION_HISTORY", nameof(TransactionHistory.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(TransactionHistory.Id), "ID"),
            (nameof(TransactionHistory.UserId), "USER_ID"),
            (nameof(TransactionHistory.TransactionCode), "TRANSACTION_CODE"),
            (nameof(TransactionHistory.PaymentId), "PAYMENT_ID"),
            (nameof(TransactionHistory.PaymentInvoiceId), "PAYMENT_INVOICE_ID"),
            (nameof(TransactionHistory.TransactionType), "TRANSACTION_TYPE"),
            (nameof(TransactionHistory.TransactionTime), "TRANSACTION_TIME"),
            (nameof(TransactionHistory.TransactionAmount), "TRANSACTION_AMOUNT"),
            (nameof(TransactionHistory.TransactionAmountExtra), "TRANSACTION_AMOUNT_EXTRA"),
            (nameof(TransactionHistory.Balance), "BALANCE"),
            (nameof(TransactionHistory.TransactionStatus), "TRANSACTION_STATUS"),
            (nameof(TransactionHistory.CreatedBy), "CREATED_BY"),
            (nameof(TransactionHistory.TransactionProvider), "TRANSACTION_PROVIDER"),
            (nameof(TransactionHistory.ProviderRefId), "PROVIDER_REF_ID"),
            (nameof(TransactionHistory.Amount), "AMOUNT"),
            (nameof(TransactionHistory.CurrentStaff), "CURRENT_STAFF"),
            (nameof(TransactionHistory.ExtraBalance), "EXTRA_BALANCE"),
            (nameof(TransactionHistory.MetaData), "META_DATA"),
            (nameof(TransactionHistory.BillingName), "BILLING_NAME"),
            (nameof(TransactionHistory.BillingAddress), "BILLING_ADDRESS"),
            (nameof(TransactionHistory.BillingPhone), "BILLING_PHONE"),
            (nameof(TransactionHistory.BillingTaxCode), "BILLING_TAX_CODE"),
            (nameof(TransactionHistory.PaymentMethodId), "PAYMENT_METHOD_ID"),
            (nameof(TransactionHistory.CreatedAt), "CREATED_AT"),
            (nameof(TransactionHistory.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(TransactionHistory.LastModifiedBy), "LAST_MODIFIED_BY"),
            (nameof(TransactionHistory.IsRefunded), "IS_REFUNDED"),
            (nameof(TransactionHistory.Deleted), "DELETED"),
            (nameof(TransactionHistory.ExportInvoiceExpired), "EXPORT_INVOICE_EXPIRED"));

        Add<PaymentInvoiceRecord>(map, "PAYMENT_INVOICES", nameof(PaymentInvoiceRecord.Id), "ID", identity: false, deleted: null,
            (nameof(PaymentInvoiceRecord.Id), "ID"),
            (nameof(PaymentInvoiceRecord.UserId), "USER_ID"),
            (nameof(PaymentInvoiceRecord.AmountToPay), "AMOUNT_TO_PAY"),
            (nameof(PaymentInvoiceRecord.TalbemexPoint), "TALBEMEX_POINT"),
            (nameof(PaymentInvoiceRecord.CreditPoint), "CREDIT_POINT"),
            (nameof(PaymentInvoiceRecord.PaymentStatus), "PAYMENT_STATUS"),
            (nameof(PaymentInvoiceRecord.TransCode), "TRANS_CODE"),
            (nameof(PaymentInvoiceRecord.InvoiceCode), "INVOICE_CODE"),
            (nameof(PaymentInvoiceRecord.InvoiceNote), "INVOICE_NOTE"),
            (nameof(PaymentInvoiceRecord.LastUpdatedTime), "LAST_UPDATED_TIME"),
            (nameof(PaymentInvoiceRecord.InvoiceDate), "INVOICE_DATE"),
            (nameof(PaymentInvoiceRecord.ProviderCode), "PROVIDER_CODE"),
            (nameof(PaymentInvoiceRecord.PaymentMethodId), "PAYMENT_METHOD_ID"),
            (nameof(PaymentInvoiceRecord.InvoiceId), "INVOICE_ID"),
            (nameof(PaymentInvoiceRecord.InstrumentType), "PAYMENT_INSTRUMENT_TYPE"));

        Add<UserProfile>(map, "USER_PROFILE", nameof(UserProfile.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(UserProfile.Id), "ID"),
            (nameof(UserProfile.UserId), "USER_ID"),
            (nameof(UserProfile.PersonalName), "PERSONAL_NAME"),
            (nameof(UserProfile.PersonalAddress), "PERSONAL_ADDRESS"),
            (nameof(UserProfile.PersonalPhone), "PERSONAL_PHONE"),
            (nameof(UserProfile.PersonalTaxCode), "PERSONAL_TAX_CODE"),
            (nameof(UserProfile.BusinessName), "BUSINESS_NAME"),
            (nameof(UserProfile.BusinessAddress), "BUSINESS_ADDRESS"),
            (nameof(UserProfile.BusinessPhone), "BUSINESS_PHONE"),
            (nameof(UserProfile.BusinessTaxCode), "BUSINESS_TAX_CODE"),
            (nameof(UserProfile.Deleted), "DELETED"),
            (nameof(UserProfile.CreatedAt), "CREATED_AT"),
            (nameof(UserProfile.CreatedBy), "CREATED_BY"),
            (nameof(UserProfile.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(UserProfile.LastModifiedBy), "LAST_MODIFIED_BY"));

        // — Image storage / filesync / admin —
        Add<StoragePolicy>(map, "STORAGE_POLICY", nameof(StoragePolicy.Id), "ID", identity: false, deleted: null,
            (nameof(StoragePolicy.Id), "ID"),
            (nameof(StoragePolicy.Name), "NAME"),
            (nameof(StoragePolicy.LabelName), "LABEL_NAME"),
            (nameof(StoragePolicy.RechargeMin), "RECHARGE"),
            (nameof(StoragePolicy.RechargeMax), "RECHARGE_MAX"),
            (nameof(StoragePolicy.MaxStorage), "MAX_STORAGE"),
            (nameof(StoragePolicy.MaxStorageY), "MAX_STORAGE_Y"),
            (nameof(StoragePolicy.ImageThreshold), "IMAGE_THRESHOLD"),
            (nameof(StoragePolicy.ExpiredDurationS3Output), "EXPIRED_DURATION_S3_OUTPUT"),
            (nameof(StoragePolicy.UserLevel), "USER_LEVEL"),
            (nameof(StoragePolicy.VhdxLocation), "VHDX_LOCATION"),
            (nameof(StoragePolicy.IsPaid), "IS_PAID"),
            (nameof(StoragePolicy.IsPrime), "IS_PRIME"),
            (nameof(StoragePolicy.ImageIdleDayLimit), "IMAGE_IDLE_DAY_LIMIT"),
            (nameof(StoragePolicy.CreatedAt), "CREATED_AT"),
            (nameof(StoragePolicy.CreatedBy), "CREATED_BY"),
            (nameof(StoragePolicy.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(StoragePolicy.LastModifiedBy), "LAST_MODIFIED_BY"));

        // Column names in this table use mixed case, and StorageType is read from StorageTypeId.
        Add<StorageNode>(map, "IMAGE_STORAGE", nameof(StorageNode.Id), "Id", identity: false, deleted: "Deleted",
            (nameof(StorageNode.Id), "Id"),
            (nameof(StorageNode.StorageType), "StorageTypeId"),
            (nameof(StorageNode.CacheStorageId), "CacheStorageId"),
            (nameof(StorageNode.Name), "Name"),
            (nameof(StorageNode.Description), "Description"),
            (nameof(StorageNode.IpAddress), "IpAddress"),
            (nameof(StorageNode.UploadAddress), "UploadAddress"),
            (nameof(StorageNode.MacAddress), "MacAddress"),
            (nameof(StorageNode.TotalCapacity), "TotalCapacity"),
            (nameof(StorageNode.AvailableCapacity), "AvailableCapacity"),
            (nameof(StorageNode.SharedDirectory), "SharedDirectory"),
            (nameof(StorageNode.IsDefault), "IsDefault"),
            (nameof(StorageNode.SeparateUpload), "IsSeparateUploadActived"),
            (nameof(StorageNode.Deleted), "Deleted"),
            (nameof(StorageNode.CreatedAt), "CreatedAt"),
            (nameof(StorageNode.CreatedBy), "CreatedBy"),
            (nameof(StorageNode.LastModifiedAt), "LastModifiedAt"),
            (nameof(StorageNode.LastModifiedBy), "LastModifiedBy"));

        Add<ServiceCredential>(map, "SERVICE_CREDENTIAL", nameof(ServiceCredential.Id), "Id", identity: false, deleted: "Deleted",
            (nameof(ServiceCredential.Id), "Id"),
            (nameof(ServiceCredential.Name), "Name"),
            (nameof(ServiceCredential.Description), "Description"),
            (nameof(ServiceCredential.UserName), "UserName"),
            (nameof(ServiceCredential.Password), "Password"),
            (nameof(ServiceCredential.AccountType), "AccountType"),
            (nameof(ServiceCredential.HostAddress), "HostAddress"),
            (nameof(ServiceCredential.Deleted), "Deleted"),
            (nameof(ServiceCredential.CreatedAt), "CreatedAt"),
            (nameof(ServiceCredential.CreatedBy), "CreatedBy"),
            (nameof(ServiceCredential.LastModifiedAt), "LastModifiedAt"),
            (nameof(ServiceCredential.LastModifiedBy), "LastModifiedBy"));

        // Pooled maps to the POOLLED column, which is the same spelling used by VM_MACHINE.
        Add<MachineCommand>(map, "VM_MACHINE_COMMAND", nameof(MachineCommand.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(MachineCommand.Id), "ID"),
            (nameof(MachineCommand.MachineId), "VM_MACHINE_ID"),
            (nameof(MachineCommand.ServerId), "VM_SERVER_ID"),
            (nameof(MachineCommand.CommandName), "COMMAND_NAME"),
            (nameof(MachineCommand.CommandCode), "COMMAND_CODE"),
            (nameof(MachineCommand.CommandState), "COMMAND_STATE"),
            (nameof(MachineCommand.CommandData), "COMMAND_DATA"),
            (nameof(MachineCommand.Priority), "COMMAND_PRIORITY"),
            (nameof(MachineCommand.Succeeded), "SUCCEED"),
            (nameof(MachineCommand.VhdxTransferring), "VHDX_TRANSFERING"),
            (nameof(MachineCommand.VhdxTransferred), "VHDX_TRANSFERRED"),
            (nameof(MachineCommand.VhdxBackupSucceeded), "VHDX_BACKUP_SUCCEED"),
            (nameof(MachineCommand.VhdxFinalizing), "VHDX_FINALIZING"),
            (nameof(MachineCommand.Deleted), "DELETED"),
            (nameof(MachineCommand.Pooled), "POOLLED"),
            (nameof(MachineCommand.ExecuteCount), "EXECUTE_COUNT"),
            (nameof(MachineCommand.LastExecution), "LAST_EXECUTION"),
            (nameof(MachineCommand.OsLoadedAt), "OS_LOADED_AT"),
            (nameof(MachineCommand.CreatedAt), "CREATED_AT"),
            (nameof(MachineCommand.CreatedBy), "CREATED_BY"),
            (nameof(MachineCommand.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(MachineCommand.LastModifiedBy), "LAST_MODIFIED_BY"));

        Add<MachineSnapshot>(map, "VM_MACHINE_SNAPSHOT", nameof(MachineSnapshot.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(MachineSnapshot.Id), "ID"),
            (nameof(MachineSnapshot.MachineId), "VM_MACHINE_ID"),
            (nameof(MachineSnapshot.Name), "NAME"),
            (nameof(MachineSnapshot.Description), "DESCRIPTION"),
            (nameof(MachineSnapshot.VhdxPath), "VHDX_PATH"),
            (nameof(MachineSnapshot.Status), "STATUS"),
            (nameof(MachineSnapshot.Deleted), "DELETED"),
            (nameof(MachineSnapshot.LoadingProgress), "LOADING_PROGRESS"),
            (nameof(MachineSnapshot.CreatedAt), "CREATED_AT"),
            (nameof(MachineSnapshot.CreatedBy), "CREATED_BY"),
            (nameof(MachineSnapshot.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(MachineSnapshot.LastModifiedBy), "LAST_MODIFIED_BY"));

        Add<MachineScheduler>(map, "VM_MACHINE_SCHEDULER", nameof(MachineScheduler.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(MachineScheduler.Id), "ID"),
            (nameof(MachineScheduler.MachineId), "VM_MACHINE_ID"),
            (nameof(MachineScheduler.CommandCode), "COMMAND_CODE"),
            (nameof(MachineScheduler.StartAt), "START_AT"),
            (nameof(MachineScheduler.Status), "STATUS"),
            (nameof(MachineScheduler.Deleted), "DELETED"),
            (nameof(MachineScheduler.CreatedAt), "CREATED_AT"),
            (nameof(MachineScheduler.CreatedBy), "CREATED_BY"),
            (nameof(MachineScheduler.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(MachineScheduler.LastModifiedBy), "LAST_MODIFIED_BY"));

        Add<MachineBackup>(map, "VM_MACHINE_BACKUP", nameof(MachineBackup.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(MachineBackup.Id), "ID"),
            (nameof(MachineBackup.MachineId), "VM_MACHINE_ID"),
            (nameof(MachineBackup.BackupPath), "BACKUP_PATH"),
            (nameof(MachineBackup.Deleted), "DELETED"),
            (nameof(MachineBackup.Status), "STATUS"),
            (nameof(MachineBackup.CreatedAt), "CREATED_AT"),
            (nameof(MachineBackup.CreatedBy), "CREATED_BY"),
            (nameof(MachineBackup.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(MachineBackup.LastModifiedBy), "LAST_MODIFIED_BY"));

        Add<MachineAutoBoot>(map, "VM_MACHINE_AUTO_BOOT", nameof(MachineAutoBoot.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(MachineAutoBoot.Id), "ID"),
            (nameof(MachineAutoBoot.MachineId), "VM_MACHINE_ID"),
            (nameof(MachineAutoBoot.TakeCare), "TAKE_CARE"),
            (nameof(MachineAutoBoot.ShutdownAfterEnable), "SHUTDOWN_AFTER_ENABLE"),
            (nameof(MachineAutoBoot.ShutdownAfterMinutes), "SHUTDOWN_AFTER"),
            (nameof(MachineAutoBoot.Status), "STATUS"),
            (nameof(MachineAutoBoot.Ordering), "ORDERING"),
            (nameof(MachineAutoBoot.Deleted), "DELETED"));

        Add<MachineSettings>(map, "VM_MACHINE_SETTINGS", nameof(MachineSettings.Id), "ID", identity: false, deleted: null,
            (nameof(MachineSettings.Id), "ID"),
            (nameof(MachineSettings.MachineId), "VM_MACHINE_ID"),
            (nameof(MachineSettings.AllowDisconnectInternet), "ALLOW_DISCONNECT_INTERNET"),
            (nameof(MachineSettings.AllowCollectHardware), "ALLOW_COLLECT_HARDWARE"));

        Add<MachineSessionHistory>(map, "VM_MACHINE_HISTORY", nameof(MachineSessionHistory.Id), "ID", identity: false, deleted: null,
            (nameof(MachineSessionHistory.Id), "ID"),
            (nameof(MachineSessionHistory.MachineId), "VM_MACHINE_ID"),
            (nameof(MachineSessionHistory.ServerId), "VM_SERVER_ID"),
            (nameof(MachineSessionHistory.MasterImageId), "VM_MASTER_ID"),
            (nameof(MachineSessionHistory.Name), "NAME"),
            (nameof(MachineSessionHistory.ComputerName), "COMPUTER_NAME"),
            (nameof(MachineSessionHistory.IpAddress), "IP_ADDRESS"),
            (nameof(MachineSessionHistory.MacAddress), "MAC_ADDRESS"),
            (nameof(MachineSessionHistory.ImageName), "IMAGE_NAME"),
            (nameof(MachineSessionHistory.VhdxPath), "VHDX_PATH"),
            (nameof(MachineSessionHistory.RemoteAddress), "REMOTE_ADDRESS"),
            (nameof(MachineSessionHistory.RemotePort), "REMOTE_PORT"),
            (nameof(MachineSessionHistory.StartTime), "START_TIME"),
            (nameof(MachineSessionHistory.EndTime), "END_TIME"),
            (nameof(MachineSessionHistory.UpTimeSeconds), "UP_TIME"),
            (nameof(MachineSessionHistory.Status), "STATUS"),
            (nameof(MachineSessionHistory.CreatedAt), "CREATED_AT"),
            (nameof(MachineSessionHistory.CreatedBy), "CREATED_BY"),
            (nameof(MachineSessionHistory.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(MachineSessionHistory.LastModifiedBy), "LAST_MODIFIED_BY"));

        // BytesTransferred is stored in the SIZE column, and Kind in TYPE.
        Add<FileSyncJob>(map, "SYNC_JOB_DETAILS", nameof(FileSyncJob.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(FileSyncJob.Id), "ID"),
            (nameof(FileSyncJob.Kind), "TYPE"),
            (nameof(FileSyncJob.Status), "STATUS"),
            (nameof(FileSyncJob.Step), "STEP"),
            (nameof(FileSyncJob.UserId), "USER_ID"),
            (nameof(FileSyncJob.UserName), "USER_NAME"),
            (nameof(FileSyncJob.Param1), "PARAM_1"),
            (nameof(FileSyncJob.Param2), "PARAM_2"),
            (nameof(FileSyncJob.Param3), "PARAM_3"),
            (nameof(FileSyncJob.Log), "LOG"),
            (nameof(FileSyncJob.BytesTransferred), "SIZE"),
            (nameof(FileSyncJob.Deleted), "DELETED"),
            (nameof(FileSyncJob.CreatedAt), "CREATED_AT"),
            (nameof(FileSyncJob.LastUpdatedAt), "LAST_UPDATED_AT"));

        // The entity's Id property holds the user id, since it maps to USER_ID. There is at most
        // one settings row per user.
        Add<UserSyncSettings>(map, "USER_SETTINGS", nameof(UserSyncSettings.Id), "USER_ID", identity: false, deleted: null,
            (nameof(UserSyncSettings.Id), "USER_ID"),
            (nameof(UserSyncSettings.MaxStorageZ), "MAX_STORAGE_Z"),
            (nameof(UserSyncSettings.MaxStorageY), "MAX_STORAGE_Y"),
            (nameof(UserSyncSettings.UsedStorageZ), "USED_STORAGE_Z"),
            (nameof(UserSyncSettings.UsedStorageY), "USED_STORAGE_Y"),
            (nameof(UserSyncSettings.SyncDataStatus), "SYNC_DATA_STATUS"),
            (nameof(UserSyncSettings.CleanedS3), "IS_CLEAN_S3_STORAGE"));

        Add<OperatingSystemInfo>(map, "RENTAL_OPERATING_SYSTEM", nameof(OperatingSystemInfo.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(OperatingSystemInfo.Id), "ID"),
            (nameof(OperatingSystemInfo.Code), "CODE"),
            (nameof(OperatingSystemInfo.Name), "NAME"),
            (nameof(OperatingSystemInfo.Description), "DESCRIPTION"),
            (nameof(OperatingSystemInfo.Deleted), "DELETED"),
            (nameof(OperatingSystemInfo.CreatedAt), "CREATED_AT"),
            (nameof(OperatingSystemInfo.CreatedBy), "CREATED_BY"),
            (nameof(OperatingSystemInfo.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(OperatingSystemInfo.LastModifiedBy), "LAST_MODIFIED_BY"));

        Add<ImageCategory>(map, "RENTAL_CATEGORY", nameof(ImageCategory.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(ImageCategory.Id), "ID"),
            (nameof(ImageCategory.Name), "NAME"),
            (nameof(ImageCategory.Description), "DESCRIPTION"),
            (nameof(ImageCategory.Deleted), "DELETED"),
            (nameof(ImageCategory.CreatedAt), "CREATED_AT"),
            (nameof(ImageCategory.CreatedBy), "CREATED_BY"),
            (nameof(ImageCategory.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(ImageCategory.LastModifiedBy), "LAST_MODIFIED_BY"));

        Add<Mainboard>(map, "RENTAL_MAINBOARD", nameof(Mainboard.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Mainboard.Id), "ID"),
            (nameof(Mainboard.Code), "CODE"),
            (nameof(Mainboard.Name), "NAME"),
            (nameof(Mainboard.Brand), "BRAND"),
            (nameof(Mainboard.Deleted), "DELETED"),
            (nameof(Mainboard.CreatedAt), "CREATED_AT"),
            (nameof(Mainboard.CreatedBy), "CREATED_BY"),
            (nameof(Mainboard.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Mainboard.LastModifiedBy), "LAST_MODIFIED_BY"));

        // Several property names differ from their columns: MachineId is read from VmMachineId,
        // InUse from InUsed, and IsFloatingKey from IsKeyFloat.
        Add<SoftwareLicense>(map, "SOFTWARE_LICENSE_MNGT", nameof(SoftwareLicense.Id), "Id", identity: false, deleted: "Deleted",
            (nameof(SoftwareLicense.Id), "Id"),
            (nameof(SoftwareLicense.LicenseName), "LicenseName"),
            (nameof(SoftwareLicense.SoftwareName), "SoftwareName"),
            (nameof(SoftwareLicense.PublicIpAddressUsed), "PublicIpAddressUsed"),
            (nameof(SoftwareLicense.MachineId), "VmMachineId"),
            (nameof(SoftwareLicense.UserId), "UserId"),
            (nameof(SoftwareLicense.ComputerName), "ComputerName"),
            (nameof(SoftwareLicense.InUse), "InUsed"),
            (nameof(SoftwareLicense.Deleted), "Deleted"),
            (nameof(SoftwareLicense.Status), "Status"),
            (nameof(SoftwareLicense.EncryptedData), "EncryptedData"),
            (nameof(SoftwareLicense.LicenseMetaData), "LicenseMetaData"),
            (nameof(SoftwareLicense.BundleWithId), "BundleWithId"),
            (nameof(SoftwareLicense.IsFloatingKey), "IsKeyFloat"),
            (nameof(SoftwareLicense.IsBundle), "IsBundle"),
            (nameof(SoftwareLicense.LastModifiedAt), "LastModifiedAt"),
            (nameof(SoftwareLicense.LastModifiedBy), "LastModifiedBy"));

        Add<SystemSetting>(map, "SYSTEM_CONFIGURATION", nameof(SystemSetting.Id), "ID", identity: false, deleted: null,
            (nameof(SystemSetting.Id), "ID"),
            (nameof(SystemSetting.Name), "NAME"),
            (nameof(SystemSetting.ConfigValue), "CONFIG_VALUE"),
            (nameof(SystemSetting.Description), "DESCRIPTION"));

        Add<SendEmailQueue>(map, "SEND_EMAIL_QUEUE", nameof(SendEmailQueue.Id), "Id", identity: false, deleted: null,
            (nameof(SendEmailQueue.Id), "Id"),
            (nameof(SendEmailQueue.PostaTemplateId), "PostaTemplateId"),
            (nameof(SendEmailQueue.EmailSubject), "EmailSubject"),
            (nameof(SendEmailQueue.SendFrom), "SendFrom"),
            (nameof(SendEmailQueue.SendTo), "SendTo"),
            (nameof(SendEmailQueue.EmailJsonData), "EmailJsonData"),
            (nameof(SendEmailQueue.Status), "Status"),
            (nameof(SendEmailQueue.RetryCount), "RetryCount"),
            (nameof(SendEmailQueue.NextRetryAt), "NextRetryAt"),
            (nameof(SendEmailQueue.LastError), "LastError"),
            (nameof(SendEmailQueue.CreatedAt), "CreatedAt"),
            (nameof(SendEmailQueue.CreatedBy), "CreatedBy"),
            (nameof(SendEmailQueue.LastModifiedAt), "LastModifiedAt"),
            (nameof(SendEmailQueue.LastModifiedBy), "LastModifiedBy"));

        Add<SendEmailPostaIdMap>(map, "SEND_EMAIL_POSTA_ID_MAP", nameof(SendEmailPostaIdMap.Id), "Id", identity: false, deleted: null,
            (nameof(SendEmailPostaIdMap.Id), "Id"),
            (nameof(SendEmailPostaIdMap.SubjectEventName), "SubjectEventName"),
            (nameof(SendEmailPostaIdMap.PostaTemplateId), "PostaTemplateId"));

        Add<Partner>(map, "PARTNER_COMPANY", nameof(Partner.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Partner.Id), "ID"),
            (nameof(Partner.Name), "NAME"),
            (nameof(Partner.CompanyName), "COMPANY_NAME"),
            (nameof(Partner.Address), "ADDRESS"),
            (nameof(Partner.Phone), "PHONE"),
            (nameof(Partner.Website), "WEBSITE"),
            (nameof(Partner.DeployedAt), "START_DEPLOY"),
            (nameof(Partner.Deleted), "DELETED"));

        return map;
    }

    /// <summary>
    /// Registers one table after checking that every mapped property is a public,
    /// settable, non-indexed property of the entity. Raising here means the entity
    /// and the schema have drifted apart.
    /// </summary>
    private static void Add<T>(
        ConcurrentDictionary<Type, DbTable> map,
        string tableName,
        string keyProperty,
        string keyColumn,
        bool identity,
        string? deleted,
        params (string Property, string Column)[] columns) where T : class
    {
        var type = typeof(T);
        // Only public instance properties with both a getter and a setter count, and indexers are
        // excluded. Matching is ordinal, so "userId" would not match "UserId". Get-only, init-less
        // or non-public properties make the registration throw.
        var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
            .Select(p => p.Name)
            .ToHashSet(StringComparer.Ordinal);

        // Only the property names in the column list are checked; the column names are not. The
        // key property is checked only because every table in this file also lists it among its
        // columns, so keep it listed there.
        foreach (var (prop, _) in columns)
        {
            // Throwing here, during type initialization, surfaces drift between entities and the
            // schema on the first lookup rather than at query time.
            if (!properties.Contains(prop))
            {
                throw new InvalidOperationException(
                    $"{type.Name} has no settable property '{prop}' for table {tableName}.");
            }
        }

        // The indexer overwrites. Registering the same entity type twice never throws, and the
        // later call silently replaces the earlier mapping.
        map[type] = new DbTable
        {
            EntityType = type,
            Name = tableName,
            KeyColumn = keyColumn,
            KeyProperty = keyProperty,
            KeyIsIdentity = identity,
            HasDeleted = deleted is not null,
            DeletedColumn = deleted ?? "DELETED",
            Columns = columns.Select(c => new DbColumn(c.Column, c.Property)).ToList()
        };
    }

    /// <summary>
    /// Built once, when DbSchema is first touched. If any Add call throws, the type initializer
    /// fails, and every later use of DbSchema throws TypeInitializationException wrapping the real
    /// error, not just the first one. A single bad mapping therefore disables every lookup.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, DbTable> Tables = CreateTables();
}
