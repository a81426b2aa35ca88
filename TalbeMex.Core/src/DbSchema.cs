/*
 * Builds a fixed lookup from entity CLR types to PostgreSQL table descriptions and serves it
 * through For, For<T>, TryGet and All. CreateTables runs once, from the static field initializer,
 * and calls Add for each entity with its table name, key property and key column, identity flag,
 * optional soft-delete column and a list of property-to-column pairs. Add checks each listed
 * property name against the type's public settable properties by reflection, then stores a DbTable
 * under the exact entity type. After that the dictionary is only read: For throws on an
 * unregistered type, TryGet returns false, and All copies the values into a new list.
 */
using System.Collections.Concurrent;
using System.Reflection;
// The entities live in TalbeMex.Core itself; these aliases stand for the area prefixes the mapping names
// them by. Billing, Partner, SendEmailQueue and SoftwareLicense name their own type, so they go unprefixed.
using Accounts = TalbeMex.Core;
using Admin = TalbeMex.Core;
using FileSync = TalbeMex.Core;
using Machines = TalbeMex.Core;
using Orchestration = TalbeMex.Core;
using Packages = TalbeMex.Core;
using Storage = TalbeMex.Core;
using Wallets = TalbeMex.Core;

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

        // TryGetValue compares Type objects by their own equality, so only the exact Type
        // registered by Add matches. A base class, an interface or a derived class all miss and
        // reach the throw. Traced for a registered type: For(typeof(Wallet)) finds the entry added
        // for USER_RENTAL_WALLET, so the result has Name USER_RENTAL_WALLET, KeyColumn ID,
        // KeyProperty Id, KeyIsIdentity false, HasDeleted false and DeletedColumn DELETED. After a
        // successful initialization the map holds 32 entries, so any type other than those 32
        // throws here.
        if (!Tables.TryGetValue(entityType, out var table))
        {
            // The message names the entity and this class so the missing registration can be found
            // directly.
            throw new InvalidOperationException(
                $"No PostgreSQL table is registered for {entityType.Name}. Add it in {nameof(DbSchema)}.");
        }

        // The reference returned is the single DbTable stored for that type during initialization,
        // so repeated calls for one type hand back the same object, not a copy. Its Columns list
        // is the one Add built, in the order the pairs were written in CreateTables. For the
        // shared TRANSACTION_HISTORY table, asking for LedgerEntry and for TransactionHistory
        // gives two different objects with the same Name, but with KeyProperty TransactionId in
        // one and Id in the other.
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

    /// <summary>
    /// Works only on the local map it creates and passes to each Add call. It never reads Tables,
    /// which is not yet assigned while this runs, because the field is set only after CreateTables
    /// returns. Registration order has no effect on lookups, since the dictionary is keyed by type.
    /// It does decide which error surfaces first: Add throws at the first bad entry, and nothing
    /// after it is registered. The dashed section comments only group the calls. Every alias prefix
    /// resolves to TalbeMex.Core, so the prefix chosen never changes which type is registered.
    /// </summary>
    private static ConcurrentDictionary<Type, DbTable> CreateTables()
    {
        // Filled once during type initialization and only read after that.
        var map = new ConcurrentDictionary<Type, DbTable>();

        // — Machine aggregate / fleet —
        Add<Machines.Machine>(map, "VM_MACHINE", nameof(Machines.Machine.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Machines.Machine.Id), "ID"),
            (nameof(Machines.Machine.ServerId), "VM_SERVER_ID"),
            (nameof(Machines.Machine.MasterImageId), "VM_MASTER_ID"),
            (nameof(Machines.Machine.ParentMachineId), "PARENT_MACHINE_ID"),
            (nameof(Machines.Machine.Name), "NAME"),
            (nameof(Machines.Machine.Description), "DESCRIPTION"),
            (nameof(Machines.Machine.MacAddress), "MAC_ADDRESS"),
            (nameof(Machines.Machine.ImageName), "IMAGE_NAME"),
            (nameof(Machines.Machine.TargetName), "TARGET_NAME"),
            (nameof(Machines.Machine.VhdxParentPath), "VHDX_PARENT_PATH"),
            (nameof(Machines.Machine.VhdxPath), "VHDX_PATH"),
            (nameof(Machines.Machine.VhdxPathBackup), "VHDX_PATH_BACKUP"),
            (nameof(Machines.Machine.VhdxPathBackup2), "VHDX_PATH_BACKUP2"),
            (nameof(Machines.Machine.VhdxLength), "VHDX_LENGTH"),
            (nameof(Machines.Machine.SharedVhdxFolder), "VHDX_SHARED_FOLDER"),
            (nameof(Machines.Machine.BackupVhdxFolder), "VHDX_BACKUP_FOLDER"),
            (nameof(Machines.Machine.DownloadPath), "DOWNLOAD_PATH"),
            (nameof(Machines.Machine.IpAddress), "IP_ADDRESS"),
            (nameof(Machines.Machine.RemoteAddress), "REMOTE_ADDRESS"),
            (nameof(Machines.Machine.RemoteUser), "REMOTE_USER"),
            (nameof(Machines.Machine.RemotePassword), "REMOTE_PASSWORD"),
            (nameof(Machines.Machine.RemotePort), "REMOTE_PORT"),
            (nameof(Machines.Machine.LocalPort), "LOCAL_PORT"),
            (nameof(Machines.Machine.StartTime), "START_TIME"),
            (nameof(Machines.Machine.EndTime), "END_TIME"),
            (nameof(Machines.Machine.UpTimeSeconds), "UP_TIME"),
            (nameof(Machines.Machine.Status), "STATUS"),
            (nameof(Machines.Machine.Deleted), "DELETED"),
            (nameof(Machines.Machine.UserDeletedAt), "USER_DELETED_AT"),
            (nameof(Machines.Machine.LastActivatedAt), "LAST_ACTIVATED_AT"),
            (nameof(Machines.Machine.LoadingTime), "LOADING_TIME"),
            (nameof(Machines.Machine.UserId), "USER_ID"),
            (nameof(Machines.Machine.Billed), "BILLED"),
            (nameof(Machines.Machine.BootReady), "BOOT_READY"),
            (nameof(Machines.Machine.UserShutdown), "USER_SHUTDOWN"),
            (nameof(Machines.Machine.ComputerName), "COMPUTER_NAME"),
            (nameof(Machines.Machine.PackageName), "PACKAGE_NAME"),
            (nameof(Machines.Machine.FixedMac), "FIXED_MAC"),
            (nameof(Machines.Machine.SoftwareLicenseId), "SOFTWARE_LICENSE_ID"),
            (nameof(Machines.Machine.SoftwareLicenseEnabled), "SOFTWARE_LICENSE_ENABLED"),
            (nameof(Machines.Machine.FixedRental), "FIXED_RENTAL"),
            (nameof(Machines.Machine.OperatingSystem), "OPERATING_SYSTEM"),
            (nameof(Machines.Machine.OsVersion), "OS_VERSION"),
            (nameof(Machines.Machine.ServiceKind), "SERVICE_TYPE"),
            (nameof(Machines.Machine.Pooled), "POOLLED"),
            (nameof(Machines.Machine.Initialized), "INITIALIZED"),
            (nameof(Machines.Machine.Online), "MACHINE_ONLINE"),
            (nameof(Machines.Machine.PoolStatus), "POOL_STATUS"),
            (nameof(Machines.Machine.BootStep), "BOOT_STEP"),
            (nameof(Machines.Machine.LoadingProgress), "LOADING_PROGRESS"),
            (nameof(Machines.Machine.DomainMember), "IS_DOMAIN_MEMBER"),
            (nameof(Machines.Machine.InternetDisabled), "IS_DISCONNECTED_INTERNET"),
            (nameof(Machines.Machine.InputDriveLetter), "INPUT_DRIVE_LETTER"),
            (nameof(Machines.Machine.OutputDriveLetter), "OUTPUT_DRIVE_LETTER"),
            (nameof(Machines.Machine.SoftwareDriveLetter), "SOFTWARE_DRIVE_LETTER"),
            (nameof(Machines.Machine.LastHeartbeatAt), "LAST_MACHINE_ONLINE_AT"),
            (nameof(Machines.Machine.CreatedAt), "CREATED_AT"),
            (nameof(Machines.Machine.CreatedBy), "CREATED_BY"),
            (nameof(Machines.Machine.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Machines.Machine.LastModifiedBy), "LAST_MODIFIED_BY"));

        // As with every table here, identity is false, so the key value is expected to come from
        // the caller, not from a database-generated identity.
        Add<Machines.PhysicalServer>(map, "VM_SERVER", nameof(Machines.PhysicalServer.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Machines.PhysicalServer.Id), "ID"),
            (nameof(Machines.PhysicalServer.Name), "NAME"),
            (nameof(Machines.PhysicalServer.IpAddress), "IP_ADDRESS"),
            (nameof(Machines.PhysicalServer.MacAddress), "MAC_ADDRESS"),
            (nameof(Machines.PhysicalServer.MacAddress2), "MAC_ADDRESS_2"),
            (nameof(Machines.PhysicalServer.RaspiAddress), "RASPI_ADDRESS"),
            (nameof(Machines.PhysicalServer.BmcAddress), "BMC_ADDRESS"),
            (nameof(Machines.PhysicalServer.BmcMacAddress), "BMC_MAC_ADDRESS"),
            (nameof(Machines.PhysicalServer.IpV25), "IP_V25"),
            (nameof(Machines.PhysicalServer.RemoteAddress), "REMOTE_ADDRESS"),
            (nameof(Machines.PhysicalServer.RemotePort), "REMOTE_PORT"),
            (nameof(Machines.PhysicalServer.LocalPort), "LOCAL_PORT"),
            (nameof(Machines.PhysicalServer.LocalBootPort), "LOCAL_BOOT_PORT"),
            (nameof(Machines.PhysicalServer.SshPort), "SSH_PORT"),
            (nameof(Machines.PhysicalServer.Available), "AVAILABLE"),
            (nameof(Machines.PhysicalServer.Deleted), "DELETED"),
            (nameof(Machines.PhysicalServer.IsGpu), "IS_GPU"),
            (nameof(Machines.PhysicalServer.Booting), "BOOTING"),
            (nameof(Machines.PhysicalServer.PackageId), "PACK_ID"),
            (nameof(Machines.PhysicalServer.PackageType), "PACK_TYPE"),
            (nameof(Machines.PhysicalServer.UsingUser), "USER_NAME"),
            (nameof(Machines.PhysicalServer.Motherboard), "MOTHERBOARD"),
            (nameof(Machines.PhysicalServer.ServerPosition), "LOCATION"),
            (nameof(Machines.PhysicalServer.SwitchPort), "SWITCH_PORT"),
            (nameof(Machines.PhysicalServer.UbuntuSupported), "UBUNTU_SUPPORT"),
            (nameof(Machines.PhysicalServer.PoolServer), "IS_POOL_SERVER"),
            (nameof(Machines.PhysicalServer.ServiceServer), "IS_SERVICE_SERVER"),
            (nameof(Machines.PhysicalServer.ReadyForBoot), "READY_FOR_BOOT"),
            (nameof(Machines.PhysicalServer.DeleteServerAfterShutdown), "DELETE_AFTER_SHUTDOWN"),
            (nameof(Machines.PhysicalServer.OsSupport), "OS_SUPPORT"),
            (nameof(Machines.PhysicalServer.NvLinkSupported), "IS_NVLINK_SUPPORT"),
            (nameof(Machines.PhysicalServer.Online), "IS_ONLINE"),
            (nameof(Machines.PhysicalServer.GpuConfigEnabled), "IS_GPU_CONFIG_ENABLED"),
            (nameof(Machines.PhysicalServer.GpuConfigPath), "GPU_CONFIG_PATH"),
            (nameof(Machines.PhysicalServer.CreatedAt), "CREATED_AT"),
            (nameof(Machines.PhysicalServer.CreatedBy), "CREATED_BY"),
            (nameof(Machines.PhysicalServer.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Machines.PhysicalServer.LastModifiedBy), "LAST_MODIFIED_BY"));

        // Four ID columns here carry the names of tables also registered in this method:
        // RENTAL_OPERATING_SYSTEM_ID, RENTAL_MAINBOARD_ID, VM_SERVER_ID and RENTAL_CATEGORY_ID.
        // DbSchema stores only names, so nothing in this mapping records or checks a relation
        // between those columns and the keys of RENTAL_OPERATING_SYSTEM, RENTAL_MAINBOARD,
        // VM_SERVER or RENTAL_CATEGORY. VhdPath maps to VHD_PATH, while Machine maps VhdxPath to
        // VHDX_PATH, so the two entities do not share that column name. The list holds 23 pairs,
        // and Columns keeps them in this order.
        Add<Machines.MasterImage>(map, "VM_MASTER", nameof(Machines.MasterImage.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Machines.MasterImage.Id), "ID"),
            (nameof(Machines.MasterImage.OperatingSystemId), "RENTAL_OPERATING_SYSTEM_ID"),
            (nameof(Machines.MasterImage.MainboardId), "RENTAL_MAINBOARD_ID"),
            (nameof(Machines.MasterImage.ServerId), "VM_SERVER_ID"),
            (nameof(Machines.MasterImage.CategoryId), "RENTAL_CATEGORY_ID"),
            (nameof(Machines.MasterImage.Name), "NAME"),
            (nameof(Machines.MasterImage.Description), "DESCRIPTION"),
            (nameof(Machines.MasterImage.SoftwareDetails), "SOFTWARE_DETAILS"),
            (nameof(Machines.MasterImage.VhdPath), "VHD_PATH"),
            (nameof(Machines.MasterImage.UbuntuPath), "UBUNTU_PATH"),
            (nameof(Machines.MasterImage.PackageId), "PACK_ID"),
            (nameof(Machines.MasterImage.ImageLength), "IMAGE_LENGTH"),
            (nameof(Machines.MasterImage.Deleted), "DELETED"),
            (nameof(Machines.MasterImage.IsBlank), "IS_BLANK"),
            (nameof(Machines.MasterImage.PoolEnabled), "IS_POOL_ENABLED"),
            (nameof(Machines.MasterImage.OsVersion), "OS_VERSION"),
            (nameof(Machines.MasterImage.OsBuild), "OS_BUILD"),
            (nameof(Machines.MasterImage.PreInstalledId), "PRE_INSTALLED_ID"),
            (nameof(Machines.MasterImage.ServiceKind), "SERVICE_TYPE"),
            (nameof(Machines.MasterImage.CreatedAt), "CREATED_AT"),
            (nameof(Machines.MasterImage.CreatedBy), "CREATED_BY"),
            (nameof(Machines.MasterImage.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Machines.MasterImage.LastModifiedBy), "LAST_MODIFIED_BY"));

        // GpuCount is read from NUMBER_CARD, NodeCount from NUMBER_NODE, and PackageId elsewhere
        // in this file maps to PACK_ID.
        Add<Packages.GpuPackage>(map, "RENTAL_SERVICE_PACK", nameof(Packages.GpuPackage.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Packages.GpuPackage.Id), "ID"),
            (nameof(Packages.GpuPackage.Ordered), "ORDERED"),
            (nameof(Packages.GpuPackage.ServiceKind), "SERVICE_TYPE"),
            (nameof(Packages.GpuPackage.GpuCount), "NUMBER_CARD"),
            (nameof(Packages.GpuPackage.PackageType), "PACK_TYPE"),
            (nameof(Packages.GpuPackage.NodeCount), "NUMBER_NODE"),
            (nameof(Packages.GpuPackage.DefaultStorageId), "DEFAULT_STORAGE_ID"),
            (nameof(Packages.GpuPackage.Pricing), "PRICING"),
            (nameof(Packages.GpuPackage.MinimumCreate), "MINIMUM_CREATE"),
            (nameof(Packages.GpuPackage.MinimumBoot), "MINIMUM_BOOT"),
            (nameof(Packages.GpuPackage.PricingMonth), "PRICING_MONTH"),
            (nameof(Packages.GpuPackage.Tflops), "TFLOPS"),
            (nameof(Packages.GpuPackage.Name), "NAME"),
            (nameof(Packages.GpuPackage.Description), "DESCRIPTION"),
            (nameof(Packages.GpuPackage.ImageUrl), "IMAGE_URL"),
            (nameof(Packages.GpuPackage.PricingUnit), "PRICING_UNIT"),
            (nameof(Packages.GpuPackage.GpuCode), "GPU_CODE"),
            (nameof(Packages.GpuPackage.Cpu), "DETAIL_CPU"),
            (nameof(Packages.GpuPackage.Memory), "DETAIL_MEMORY"),
            (nameof(Packages.GpuPackage.Storage), "DETAIL_STORAGE"),
            (nameof(Packages.GpuPackage.MicroArchitecture), "MICROARCHITECTURE"),
            (nameof(Packages.GpuPackage.SupportedSoftware), "SUPPORT_SOFTWARE"),
            (nameof(Packages.GpuPackage.Deleted), "DELETED"),
            (nameof(Packages.GpuPackage.NvLink), "NVLINK"),
            (nameof(Packages.GpuPackage.CanCreate), "CAN_CREATED"),
            (nameof(Packages.GpuPackage.CanBoot), "CAN_BOOT"),
            (nameof(Packages.GpuPackage.PoolEnabled), "IS_POOL_ENABLED"),
            (nameof(Packages.GpuPackage.StructuredName), "STRUCTURED_NAME"),
            (nameof(Packages.GpuPackage.DetailGraphic), "DETAIL_GRAPHIC"),
            (nameof(Packages.GpuPackage.DetailSupport), "DETAIL_SUPPORT"),
            (nameof(Packages.GpuPackage.NvLinkInstalled), "IS_NVLINK_INSTALLED"),
            (nameof(Packages.GpuPackage.PartnerId), "PARTNER_ID"));

        // — Accounts / billing —
        Add<Accounts.Account>(map, "USERS", nameof(Accounts.Account.Id), "id", identity: false, deleted: "deleted",
            (nameof(Accounts.Account.Id), "id"),
            (nameof(Accounts.Account.UserCode), "user_code"),
            (nameof(Accounts.Account.Level), "level_id"),
            (nameof(Accounts.Account.Status), "status"),
            (nameof(Accounts.Account.PartnerId), "partner_id"),
            (nameof(Accounts.Account.International), "international"),
            (nameof(Accounts.Account.UserName), "user_name"),
            (nameof(Accounts.Account.AffiliateId), "affiliate_id"),
            (nameof(Accounts.Account.Email), "email"),
            (nameof(Accounts.Account.FullName), "full_name"),
            (nameof(Accounts.Account.Role), "user_role"),
            (nameof(Accounts.Account.HomeDirectory), "home_directory"),
            (nameof(Accounts.Account.FolderUserCreated), "folder_user_created"),
            (nameof(Accounts.Account.DomainAccountCreated), "domain_account_created"),
            (nameof(Accounts.Account.IsPrime), "is_prime"),
            (nameof(Accounts.Account.TimeZone), "timezone"),
            (nameof(Accounts.Account.EmailContactSynced), "email_contact_synced"),
            (nameof(Accounts.Account.Deleted), "deleted"),
            (nameof(Accounts.Account.CreatedAt), "register_timestamp"),
            (nameof(Accounts.Account.CreatedBy), "created_by"),
            (nameof(Accounts.Account.LastModifiedBy), "updated_by"));

        // deleted: null means this table has no soft-delete column. Add then sets HasDeleted to
        // false, and DeletedColumn still holds "DELETED" only as a placeholder.
        Add<Wallets.Wallet>(map, "USER_RENTAL_WALLET", nameof(Wallets.Wallet.Id), "ID", identity: false, deleted: null,
            (nameof(Wallets.Wallet.Id), "ID"),
            (nameof(Wallets.Wallet.UserId), "USER_ID"),
            (nameof(Wallets.Wallet.Balance), "BALANCE"),
            (nameof(Wallets.Wallet.ExtraBalance), "EXTRA_BALANCE"),
            (nameof(Wallets.Wallet.WarningTime), "WARNING_TIME"),
            (nameof(Wallets.Wallet.LowBalanceWarningStatus), "LOW_VAL_STATUS_WARNING"),
            (nameof(Wallets.Wallet.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Wallets.Wallet.LastModifiedBy), "LAST_MODIFIED_BY"));

        // The key is the user id, so there is at most one counter row per user. Unlike most
        // tables, the column names here use the same mixed casing as the property names.
        Add<Wallets.UsersCounter>(map, "USERS_COUNTER", nameof(Wallets.UsersCounter.UserId), "UserId", identity: false, deleted: null,
            (nameof(Wallets.UsersCounter.UserId), "UserId"),
            (nameof(Wallets.UsersCounter.RechargeTime), "RechargeTime"),
            (nameof(Wallets.UsersCounter.RechargeTotalAmount), "RechargeTotalAmount"),
            (nameof(Wallets.UsersCounter.SpentCharged), "SpentCharged"),
            (nameof(Wallets.UsersCounter.SuspiciousBlocked), "SuspiciousBlocked"),
            (nameof(Wallets.UsersCounter.TotalSpentTimeInSecond), "TotalSpentTimeInSecond"),
            (nameof(Wallets.UsersCounter.TotalNonRevenueAmount), "TotalNonRevenueAmount"));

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
        Add<Accounts.LedgerEntry>(map, "TRANSACTION_HISTORY", nameof(Accounts.LedgerEntry.TransactionId), "ID", identity: false, deleted: "DELETED",
            (nameof(Accounts.LedgerEntry.TransactionId), "ID"),
            (nameof(Accounts.LedgerEntry.UserId), "USER_ID"),
            (nameof(Accounts.LedgerEntry.PaymentInvoiceId), "PAYMENT_INVOICE_ID"),
            (nameof(Accounts.LedgerEntry.Type), "TRANSACTION_TYPE"),
            (nameof(Accounts.LedgerEntry.Status), "TRANSACTION_STATUS"),
            (nameof(Accounts.LedgerEntry.Amount), "AMOUNT"),
            (nameof(Accounts.LedgerEntry.BalanceAfter), "BALANCE"),
            (nameof(Accounts.LedgerEntry.Detail), "META_DATA"),
            (nameof(Accounts.LedgerEntry.CreatedAt), "CREATED_AT"),
            (nameof(Accounts.LedgerEntry.UpdatedAt), "LAST_MODIFIED_AT"));

        // This registers a second entity on TRANSACTION_HISTORY, the same table as LedgerEntry
        // above. Both work because the map is keyed by entity type, not by table name. All will
        // list the table twice, and anything that groups by table name must expect that.
        Add<Accounts.TransactionHistory>(map, "TRANSACTION_HISTORY", nameof(Accounts.TransactionHistory.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Accounts.TransactionHistory.Id), "ID"),
            (nameof(Accounts.TransactionHistory.UserId), "USER_ID"),
            (nameof(Accounts.TransactionHistory.TransactionCode), "TRANSACTION_CODE"),
            (nameof(Accounts.TransactionHistory.PaymentId), "PAYMENT_ID"),
            (nameof(Accounts.TransactionHistory.PaymentInvoiceId), "PAYMENT_INVOICE_ID"),
            (nameof(Accounts.TransactionHistory.TransactionType), "TRANSACTION_TYPE"),
            (nameof(Accounts.TransactionHistory.TransactionTime), "TRANSACTION_TIME"),
            (nameof(Accounts.TransactionHistory.TransactionAmount), "TRANSACTION_AMOUNT"),
            (nameof(Accounts.TransactionHistory.TransactionAmountExtra), "TRANSACTION_AMOUNT_EXTRA"),
            (nameof(Accounts.TransactionHistory.Balance), "BALANCE"),
            (nameof(Accounts.TransactionHistory.TransactionStatus), "TRANSACTION_STATUS"),
            (nameof(Accounts.TransactionHistory.CreatedBy), "CREATED_BY"),
            (nameof(Accounts.TransactionHistory.TransactionProvider), "TRANSACTION_PROVIDER"),
            (nameof(Accounts.TransactionHistory.ProviderRefId), "PROVIDER_REF_ID"),
            (nameof(Accounts.TransactionHistory.Amount), "AMOUNT"),
            (nameof(Accounts.TransactionHistory.CurrentStaff), "CURRENT_STAFF"),
            (nameof(Accounts.TransactionHistory.ExtraBalance), "EXTRA_BALANCE"),
            (nameof(Accounts.TransactionHistory.MetaData), "META_DATA"),
            (nameof(Accounts.TransactionHistory.BillingName), "BILLING_NAME"),
            (nameof(Accounts.TransactionHistory.BillingAddress), "BILLING_ADDRESS"),
            (nameof(Accounts.TransactionHistory.BillingPhone), "BILLING_PHONE"),
            (nameof(Accounts.TransactionHistory.BillingTaxCode), "BILLING_TAX_CODE"),
            (nameof(Accounts.TransactionHistory.PaymentMethodId), "PAYMENT_METHOD_ID"),
            (nameof(Accounts.TransactionHistory.CreatedAt), "CREATED_AT"),
            (nameof(Accounts.TransactionHistory.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Accounts.TransactionHistory.LastModifiedBy), "LAST_MODIFIED_BY"),
            (nameof(Accounts.TransactionHistory.IsRefunded), "IS_REFUNDED"),
            (nameof(Accounts.TransactionHistory.Deleted), "DELETED"),
            (nameof(Accounts.TransactionHistory.ExportInvoiceExpired), "EXPORT_INVOICE_EXPIRED"));

        // deleted is null, so For returns HasDeleted false for this table even though the other
        // flags look like those of its neighbours. No CreatedAt or LastModifiedBy pair appears.
        // LastUpdatedTime maps to LAST_UPDATED_TIME instead. PAYMENT_INVOICE_ID on
        // TRANSACTION_HISTORY, mapped by both LedgerEntry and TransactionHistory, shares its name
        // with columns here, as does TransactionHistory's PAYMENT_METHOD_ID. The mapping records
        // no link between them. ID is the first of the 15 pairs, so it is also the first DbColumn
        // in Columns.
        Add<Accounts.PaymentInvoiceRecord>(map, "PAYMENT_INVOICES", nameof(Accounts.PaymentInvoiceRecord.Id), "ID", identity: false, deleted: null,
            (nameof(Accounts.PaymentInvoiceRecord.Id), "ID"),
            (nameof(Accounts.PaymentInvoiceRecord.UserId), "USER_ID"),
            (nameof(Accounts.PaymentInvoiceRecord.AmountToPay), "AMOUNT_TO_PAY"),
            (nameof(Accounts.PaymentInvoiceRecord.TalbemexPoint), "TALBEMEX_POINT"),
            (nameof(Accounts.PaymentInvoiceRecord.CreditPoint), "CREDIT_POINT"),
            (nameof(Accounts.PaymentInvoiceRecord.PaymentStatus), "PAYMENT_STATUS"),
            (nameof(Accounts.PaymentInvoiceRecord.TransCode), "TRANS_CODE"),
            (nameof(Accounts.PaymentInvoiceRecord.InvoiceCode), "INVOICE_CODE"),
            (nameof(Accounts.PaymentInvoiceRecord.InvoiceNote), "INVOICE_NOTE"),
            (nameof(Accounts.PaymentInvoiceRecord.LastUpdatedTime), "LAST_UPDATED_TIME"),
            (nameof(Accounts.PaymentInvoiceRecord.InvoiceDate), "INVOICE_DATE"),
            (nameof(Accounts.PaymentInvoiceRecord.ProviderCode), "PROVIDER_CODE"),
            (nameof(Accounts.PaymentInvoiceRecord.PaymentMethodId), "PAYMENT_METHOD_ID"),
            (nameof(Accounts.PaymentInvoiceRecord.InvoiceId), "INVOICE_ID"),
            (nameof(Accounts.PaymentInvoiceRecord.InstrumentType), "PAYMENT_INSTRUMENT_TYPE"));

        // The key is the profile's own ID, and USER_ID is an ordinary column. So, unlike
        // USERS_COUNTER and USER_SETTINGS, where the user id is the key, nothing in this mapping
        // limits a user to one profile row. The personal and business groups map property to
        // column by the same name stem, for example BusinessTaxCode to BUSINESS_TAX_CODE. With
        // deleted set to DELETED and a Deleted property mapped to that same column, HasDeleted is
        // true, and DeletedColumn names a column that also appears in Columns.
        Add<Accounts.UserProfile>(map, "USER_PROFILE", nameof(Accounts.UserProfile.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Accounts.UserProfile.Id), "ID"),
            (nameof(Accounts.UserProfile.UserId), "USER_ID"),
            (nameof(Accounts.UserProfile.PersonalName), "PERSONAL_NAME"),
            (nameof(Accounts.UserProfile.PersonalAddress), "PERSONAL_ADDRESS"),
            (nameof(Accounts.UserProfile.PersonalPhone), "PERSONAL_PHONE"),
            (nameof(Accounts.UserProfile.PersonalTaxCode), "PERSONAL_TAX_CODE"),
            (nameof(Accounts.UserProfile.BusinessName), "BUSINESS_NAME"),
            (nameof(Accounts.UserProfile.BusinessAddress), "BUSINESS_ADDRESS"),
            (nameof(Accounts.UserProfile.BusinessPhone), "BUSINESS_PHONE"),
            (nameof(Accounts.UserProfile.BusinessTaxCode), "BUSINESS_TAX_CODE"),
            (nameof(Accounts.UserProfile.Deleted), "DELETED"),
            (nameof(Accounts.UserProfile.CreatedAt), "CREATED_AT"),
            (nameof(Accounts.UserProfile.CreatedBy), "CREATED_BY"),
            (nameof(Accounts.UserProfile.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Accounts.UserProfile.LastModifiedBy), "LAST_MODIFIED_BY"));

        // — Image storage / filesync / admin —
        Add<Storage.StoragePolicy>(map, "STORAGE_POLICY", nameof(Storage.StoragePolicy.Id), "ID", identity: false, deleted: null,
            (nameof(Storage.StoragePolicy.Id), "ID"),
            (nameof(Storage.StoragePolicy.Name), "NAME"),
            (nameof(Storage.StoragePolicy.LabelName), "LABEL_NAME"),
            (nameof(Storage.StoragePolicy.RechargeMin), "RECHARGE"),
            (nameof(Storage.StoragePolicy.RechargeMax), "RECHARGE_MAX"),
            (nameof(Storage.StoragePolicy.MaxStorage), "MAX_STORAGE"),
            (nameof(Storage.StoragePolicy.MaxStorageY), "MAX_STORAGE_Y"),
            (nameof(Storage.StoragePolicy.ImageThreshold), "IMAGE_THRESHOLD"),
            (nameof(Storage.StoragePolicy.ExpiredDurationS3Output), "EXPIRED_DURATION_S3_OUTPUT"),
            (nameof(Storage.StoragePolicy.UserLevel), "USER_LEVEL"),
            (nameof(Storage.StoragePolicy.VhdxLocation), "VHDX_LOCATION"),
            (nameof(Storage.StoragePolicy.IsPaid), "IS_PAID"),
            (nameof(Storage.StoragePolicy.IsPrime), "IS_PRIME"),
            (nameof(Storage.StoragePolicy.ImageIdleDayLimit), "IMAGE_IDLE_DAY_LIMIT"),
            (nameof(Storage.StoragePolicy.CreatedAt), "CREATED_AT"),
            (nameof(Storage.StoragePolicy.CreatedBy), "CREATED_BY"),
            (nameof(Storage.StoragePolicy.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Storage.StoragePolicy.LastModifiedBy), "LAST_MODIFIED_BY"));

        // Column names in this table use mixed case, and StorageType is read from StorageTypeId.
        Add<Storage.StorageNode>(map, "IMAGE_STORAGE", nameof(Storage.StorageNode.Id), "Id", identity: false, deleted: "Deleted",
            (nameof(Storage.StorageNode.Id), "Id"),
            (nameof(Storage.StorageNode.StorageType), "StorageTypeId"),
            (nameof(Storage.StorageNode.CacheStorageId), "CacheStorageId"),
            (nameof(Storage.StorageNode.Name), "Name"),
            (nameof(Storage.StorageNode.Description), "Description"),
            (nameof(Storage.StorageNode.IpAddress), "IpAddress"),
            (nameof(Storage.StorageNode.UploadAddress), "UploadAddress"),
            (nameof(Storage.StorageNode.MacAddress), "MacAddress"),
            (nameof(Storage.StorageNode.TotalCapacity), "TotalCapacity"),
            (nameof(Storage.StorageNode.AvailableCapacity), "AvailableCapacity"),
            (nameof(Storage.StorageNode.SharedDirectory), "SharedDirectory"),
            (nameof(Storage.StorageNode.IsDefault), "IsDefault"),
            (nameof(Storage.StorageNode.SeparateUpload), "IsSeparateUploadActived"),
            (nameof(Storage.StorageNode.Deleted), "Deleted"),
            (nameof(Storage.StorageNode.CreatedAt), "CreatedAt"),
            (nameof(Storage.StorageNode.CreatedBy), "CreatedBy"),
            (nameof(Storage.StorageNode.LastModifiedAt), "LastModifiedAt"),
            (nameof(Storage.StorageNode.LastModifiedBy), "LastModifiedBy"));

        // As in IMAGE_STORAGE, every name here keeps the same mixed casing as its property,
        // including the soft-delete column Deleted, which Add copies unchanged into DeletedColumn.
        // PostgreSQL folds unquoted identifiers to lower case, so the exact casing of these
        // strings matters only to SQL that quotes them. No case conversion happens anywhere in
        // DbSchema. The Password property is mapped to a Password column like every other pair
        // here. The mapping records no type, length or encoding for this or any column, only the
        // two names.
        Add<Storage.ServiceCredential>(map, "SERVICE_CREDENTIAL", nameof(Storage.ServiceCredential.Id), "Id", identity: false, deleted: "Deleted",
            (nameof(Storage.ServiceCredential.Id), "Id"),
            (nameof(Storage.ServiceCredential.Name), "Name"),
            (nameof(Storage.ServiceCredential.Description), "Description"),
            (nameof(Storage.ServiceCredential.UserName), "UserName"),
            (nameof(Storage.ServiceCredential.Password), "Password"),
            (nameof(Storage.ServiceCredential.AccountType), "AccountType"),
            (nameof(Storage.ServiceCredential.HostAddress), "HostAddress"),
            (nameof(Storage.ServiceCredential.Deleted), "Deleted"),
            (nameof(Storage.ServiceCredential.CreatedAt), "CreatedAt"),
            (nameof(Storage.ServiceCredential.CreatedBy), "CreatedBy"),
            (nameof(Storage.ServiceCredential.LastModifiedAt), "LastModifiedAt"),
            (nameof(Storage.ServiceCredential.LastModifiedBy), "LastModifiedBy"));

        // Pooled maps to the POOLLED column, which is the same spelling used by VM_MACHINE.
        Add<Orchestration.MachineCommand>(map, "VM_MACHINE_COMMAND", nameof(Orchestration.MachineCommand.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Orchestration.MachineCommand.Id), "ID"),
            (nameof(Orchestration.MachineCommand.MachineId), "VM_MACHINE_ID"),
            (nameof(Orchestration.MachineCommand.ServerId), "VM_SERVER_ID"),
            (nameof(Orchestration.MachineCommand.CommandName), "COMMAND_NAME"),
            (nameof(Orchestration.MachineCommand.CommandCode), "COMMAND_CODE"),
            (nameof(Orchestration.MachineCommand.CommandState), "COMMAND_STATE"),
            (nameof(Orchestration.MachineCommand.CommandData), "COMMAND_DATA"),
            (nameof(Orchestration.MachineCommand.Priority), "COMMAND_PRIORITY"),
            (nameof(Orchestration.MachineCommand.Succeeded), "SUCCEED"),
            (nameof(Orchestration.MachineCommand.VhdxTransferring), "VHDX_TRANSFERING"),
            (nameof(Orchestration.MachineCommand.VhdxTransferred), "VHDX_TRANSFERRED"),
            (nameof(Orchestration.MachineCommand.VhdxBackupSucceeded), "VHDX_BACKUP_SUCCEED"),
            (nameof(Orchestration.MachineCommand.VhdxFinalizing), "VHDX_FINALIZING"),
            (nameof(Orchestration.MachineCommand.Deleted), "DELETED"),
            (nameof(Orchestration.MachineCommand.Pooled), "POOLLED"),
            (nameof(Orchestration.MachineCommand.ExecuteCount), "EXECUTE_COUNT"),
            (nameof(Orchestration.MachineCommand.LastExecution), "LAST_EXECUTION"),
            (nameof(Orchestration.MachineCommand.OsLoadedAt), "OS_LOADED_AT"),
            (nameof(Orchestration.MachineCommand.CreatedAt), "CREATED_AT"),
            (nameof(Orchestration.MachineCommand.CreatedBy), "CREATED_BY"),
            (nameof(Orchestration.MachineCommand.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Orchestration.MachineCommand.LastModifiedBy), "LAST_MODIFIED_BY"));

        // Twelve pairs, all in the upper-case style of VM_MACHINE. MachineId maps to
        // VM_MACHINE_ID, a column name that also appears on VM_MACHINE_COMMAND,
        // VM_MACHINE_SCHEDULER, VM_MACHINE_BACKUP, VM_MACHINE_AUTO_BOOT, VM_MACHINE_SETTINGS and
        // VM_MACHINE_HISTORY. Status and LoadingProgress reuse the column names STATUS and
        // LOADING_PROGRESS that Machine also maps, but each entity reads them from its own table.
        // Because deleted is DELETED and a Deleted pair is listed,
        // For(typeof(MachineSnapshot)).HasDeleted is true.
        Add<Orchestration.MachineSnapshot>(map, "VM_MACHINE_SNAPSHOT", nameof(Orchestration.MachineSnapshot.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Orchestration.MachineSnapshot.Id), "ID"),
            (nameof(Orchestration.MachineSnapshot.MachineId), "VM_MACHINE_ID"),
            (nameof(Orchestration.MachineSnapshot.Name), "NAME"),
            (nameof(Orchestration.MachineSnapshot.Description), "DESCRIPTION"),
            (nameof(Orchestration.MachineSnapshot.VhdxPath), "VHDX_PATH"),
            (nameof(Orchestration.MachineSnapshot.Status), "STATUS"),
            (nameof(Orchestration.MachineSnapshot.Deleted), "DELETED"),
            (nameof(Orchestration.MachineSnapshot.LoadingProgress), "LOADING_PROGRESS"),
            (nameof(Orchestration.MachineSnapshot.CreatedAt), "CREATED_AT"),
            (nameof(Orchestration.MachineSnapshot.CreatedBy), "CREATED_BY"),
            (nameof(Orchestration.MachineSnapshot.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Orchestration.MachineSnapshot.LastModifiedBy), "LAST_MODIFIED_BY"));

        // Ten pairs. CommandCode maps to COMMAND_CODE, the same column name MachineCommand uses on
        // VM_MACHINE_COMMAND, and StartAt maps to START_AT. The schema stores these as names only.
        // The type and meaning of a command code, and whether scheduler rows and command rows are
        // ever matched on it, are not decided here. Add rejects a pair whose property no longer
        // exists, but it does not notice a new property on MachineScheduler that has no pair. Such
        // a property simply has no column in this mapping.
        Add<Orchestration.MachineScheduler>(map, "VM_MACHINE_SCHEDULER", nameof(Orchestration.MachineScheduler.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Orchestration.MachineScheduler.Id), "ID"),
            (nameof(Orchestration.MachineScheduler.MachineId), "VM_MACHINE_ID"),
            (nameof(Orchestration.MachineScheduler.CommandCode), "COMMAND_CODE"),
            (nameof(Orchestration.MachineScheduler.StartAt), "START_AT"),
            (nameof(Orchestration.MachineScheduler.Status), "STATUS"),
            (nameof(Orchestration.MachineScheduler.Deleted), "DELETED"),
            (nameof(Orchestration.MachineScheduler.CreatedAt), "CREATED_AT"),
            (nameof(Orchestration.MachineScheduler.CreatedBy), "CREATED_BY"),
            (nameof(Orchestration.MachineScheduler.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Orchestration.MachineScheduler.LastModifiedBy), "LAST_MODIFIED_BY"));

        // Nine pairs. Deleted is listed before Status here, and that order carries through to
        // Columns, because Add copies the pairs in the sequence written. Code that reads columns
        // by position rather than by name would see DELETED fourth. BackupPath maps to
        // BACKUP_PATH. Machine's own backup paths sit on VM_MACHINE as VHDX_PATH_BACKUP and
        // VHDX_PATH_BACKUP2, and DbSchema keeps no link between those columns and this table.
        Add<Orchestration.MachineBackup>(map, "VM_MACHINE_BACKUP", nameof(Orchestration.MachineBackup.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Orchestration.MachineBackup.Id), "ID"),
            (nameof(Orchestration.MachineBackup.MachineId), "VM_MACHINE_ID"),
            (nameof(Orchestration.MachineBackup.BackupPath), "BACKUP_PATH"),
            (nameof(Orchestration.MachineBackup.Deleted), "DELETED"),
            (nameof(Orchestration.MachineBackup.Status), "STATUS"),
            (nameof(Orchestration.MachineBackup.CreatedAt), "CREATED_AT"),
            (nameof(Orchestration.MachineBackup.CreatedBy), "CREATED_BY"),
            (nameof(Orchestration.MachineBackup.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Orchestration.MachineBackup.LastModifiedBy), "LAST_MODIFIED_BY"));

        // Accounts is an alias for TalbeMex.Core like the other prefixes, so
        // Accounts.MachineAutoBoot is the same type Machines.MachineAutoBoot would name. The
        // prefix changes nothing at run time. There are eight pairs and no creation or
        // modification audit columns. ShutdownAfterMinutes maps to SHUTDOWN_AFTER, so the unit
        // appears only in the property name. ShutdownAfterEnable maps to SHUTDOWN_AFTER_ENABLE.
        // Ordering maps to ORDERING, and DbSchema gives that column no role in sorting.
        Add<Accounts.MachineAutoBoot>(map, "VM_MACHINE_AUTO_BOOT", nameof(Accounts.MachineAutoBoot.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Accounts.MachineAutoBoot.Id), "ID"),
            (nameof(Accounts.MachineAutoBoot.MachineId), "VM_MACHINE_ID"),
            (nameof(Accounts.MachineAutoBoot.TakeCare), "TAKE_CARE"),
            (nameof(Accounts.MachineAutoBoot.ShutdownAfterEnable), "SHUTDOWN_AFTER_ENABLE"),
            (nameof(Accounts.MachineAutoBoot.ShutdownAfterMinutes), "SHUTDOWN_AFTER"),
            (nameof(Accounts.MachineAutoBoot.Status), "STATUS"),
            (nameof(Accounts.MachineAutoBoot.Ordering), "ORDERING"),
            (nameof(Accounts.MachineAutoBoot.Deleted), "DELETED"));

        // Only four pairs, with no soft-delete and no audit columns, so HasDeleted is false and
        // Columns holds four DbColumn entries. The key is ID, not VM_MACHINE_ID. Unlike
        // USER_SETTINGS, where the user id is the key, the mapping itself does not limit a machine
        // to one settings row. Both flag properties keep the ALLOW_ stem of their columns, so
        // AllowCollectHardware maps to ALLOW_COLLECT_HARDWARE.
        Add<Accounts.MachineSettings>(map, "VM_MACHINE_SETTINGS", nameof(Accounts.MachineSettings.Id), "ID", identity: false, deleted: null,
            (nameof(Accounts.MachineSettings.Id), "ID"),
            (nameof(Accounts.MachineSettings.MachineId), "VM_MACHINE_ID"),
            (nameof(Accounts.MachineSettings.AllowDisconnectInternet), "ALLOW_DISCONNECT_INTERNET"),
            (nameof(Accounts.MachineSettings.AllowCollectHardware), "ALLOW_COLLECT_HARDWARE"));

        // Twenty pairs. Most reuse a column name from VM_MACHINE, such as VM_SERVER_ID,
        // VM_MASTER_ID, COMPUTER_NAME, IP_ADDRESS, VHDX_PATH, START_TIME and END_TIME, plus
        // VM_MACHINE_ID for the machine itself. UpTimeSeconds maps to UP_TIME here, as it does on
        // VM_MACHINE and RENTAL_BILLING. DbSchema only records these names and copies no values
        // between tables. deleted is null, so this table has no soft-delete flag and HasDeleted is
        // false.
        Add<Orchestration.MachineSessionHistory>(map, "VM_MACHINE_HISTORY", nameof(Orchestration.MachineSessionHistory.Id), "ID", identity: false, deleted: null,
            (nameof(Orchestration.MachineSessionHistory.Id), "ID"),
            (nameof(Orchestration.MachineSessionHistory.MachineId), "VM_MACHINE_ID"),
            (nameof(Orchestration.MachineSessionHistory.ServerId), "VM_SERVER_ID"),
            (nameof(Orchestration.MachineSessionHistory.MasterImageId), "VM_MASTER_ID"),
            (nameof(Orchestration.MachineSessionHistory.Name), "NAME"),
            (nameof(Orchestration.MachineSessionHistory.ComputerName), "COMPUTER_NAME"),
            (nameof(Orchestration.MachineSessionHistory.IpAddress), "IP_ADDRESS"),
            (nameof(Orchestration.MachineSessionHistory.MacAddress), "MAC_ADDRESS"),
            (nameof(Orchestration.MachineSessionHistory.ImageName), "IMAGE_NAME"),
            (nameof(Orchestration.MachineSessionHistory.VhdxPath), "VHDX_PATH"),
            (nameof(Orchestration.MachineSessionHistory.RemoteAddress), "REMOTE_ADDRESS"),
            (nameof(Orchestration.MachineSessionHistory.RemotePort), "REMOTE_PORT"),
            (nameof(Orchestration.MachineSessionHistory.StartTime), "START_TIME"),
            (nameof(Orchestration.MachineSessionHistory.EndTime), "END_TIME"),
            (nameof(Orchestration.MachineSessionHistory.UpTimeSeconds), "UP_TIME"),
            (nameof(Orchestration.MachineSessionHistory.Status), "STATUS"),
            (nameof(Orchestration.MachineSessionHistory.CreatedAt), "CREATED_AT"),
            (nameof(Orchestration.MachineSessionHistory.CreatedBy), "CREATED_BY"),
            (nameof(Orchestration.MachineSessionHistory.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Orchestration.MachineSessionHistory.LastModifiedBy), "LAST_MODIFIED_BY"));

        // BytesTransferred is stored in the SIZE column, and Kind in TYPE.
        Add<FileSync.FileSyncJob>(map, "SYNC_JOB_DETAILS", nameof(FileSync.FileSyncJob.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(FileSync.FileSyncJob.Id), "ID"),
            (nameof(FileSync.FileSyncJob.Kind), "TYPE"),
            (nameof(FileSync.FileSyncJob.Status), "STATUS"),
            (nameof(FileSync.FileSyncJob.Step), "STEP"),
            (nameof(FileSync.FileSyncJob.UserId), "USER_ID"),
            (nameof(FileSync.FileSyncJob.UserName), "USER_NAME"),
            (nameof(FileSync.FileSyncJob.Param1), "PARAM_1"),
            (nameof(FileSync.FileSyncJob.Param2), "PARAM_2"),
            (nameof(FileSync.FileSyncJob.Param3), "PARAM_3"),
            (nameof(FileSync.FileSyncJob.Log), "LOG"),
            (nameof(FileSync.FileSyncJob.BytesTransferred), "SIZE"),
            (nameof(FileSync.FileSyncJob.Deleted), "DELETED"),
            (nameof(FileSync.FileSyncJob.CreatedAt), "CREATED_AT"),
            (nameof(FileSync.FileSyncJob.LastUpdatedAt), "LAST_UPDATED_AT"));

        // The entity's Id property holds the user id, since it maps to USER_ID. There is at most
        // one settings row per user.
        Add<FileSync.UserSyncSettings>(map, "USER_SETTINGS", nameof(FileSync.UserSyncSettings.Id), "USER_ID", identity: false, deleted: null,
            (nameof(FileSync.UserSyncSettings.Id), "USER_ID"),
            (nameof(FileSync.UserSyncSettings.MaxStorageZ), "MAX_STORAGE_Z"),
            (nameof(FileSync.UserSyncSettings.MaxStorageY), "MAX_STORAGE_Y"),
            (nameof(FileSync.UserSyncSettings.UsedStorageZ), "USED_STORAGE_Z"),
            (nameof(FileSync.UserSyncSettings.UsedStorageY), "USED_STORAGE_Y"),
            (nameof(FileSync.UserSyncSettings.SyncDataStatus), "SYNC_DATA_STATUS"),
            (nameof(FileSync.UserSyncSettings.CleanedS3), "IS_CLEAN_S3_STORAGE"));

        // Nine pairs: the key, CODE, NAME, DESCRIPTION, the DELETED flag and the four audit
        // columns. MasterImage's OperatingSystemId maps to RENTAL_OPERATING_SYSTEM_ID on
        // VM_MASTER, a name that matches this table, but no link is stored. Machine maps its own
        // OPERATING_SYSTEM and OS_VERSION columns, and MasterImage maps OS_VERSION and OS_BUILD.
        // Those are columns of their own tables, separate from the columns registered here.
        Add<Admin.OperatingSystemInfo>(map, "RENTAL_OPERATING_SYSTEM", nameof(Admin.OperatingSystemInfo.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Admin.OperatingSystemInfo.Id), "ID"),
            (nameof(Admin.OperatingSystemInfo.Code), "CODE"),
            (nameof(Admin.OperatingSystemInfo.Name), "NAME"),
            (nameof(Admin.OperatingSystemInfo.Description), "DESCRIPTION"),
            (nameof(Admin.OperatingSystemInfo.Deleted), "DELETED"),
            (nameof(Admin.OperatingSystemInfo.CreatedAt), "CREATED_AT"),
            (nameof(Admin.OperatingSystemInfo.CreatedBy), "CREATED_BY"),
            (nameof(Admin.OperatingSystemInfo.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Admin.OperatingSystemInfo.LastModifiedBy), "LAST_MODIFIED_BY"));

        // Eight pairs, in the same shape as RENTAL_OPERATING_SYSTEM but without a CODE column. A
        // worked lookup: For(typeof(ImageCategory)) returns Name RENTAL_CATEGORY, KeyColumn ID,
        // KeyProperty Id, KeyIsIdentity false, HasDeleted true and DeletedColumn DELETED. Its
        // Columns begin ID, NAME, DESCRIPTION, DELETED and end with the four audit columns in the
        // order listed.
        Add<Admin.ImageCategory>(map, "RENTAL_CATEGORY", nameof(Admin.ImageCategory.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Admin.ImageCategory.Id), "ID"),
            (nameof(Admin.ImageCategory.Name), "NAME"),
            (nameof(Admin.ImageCategory.Description), "DESCRIPTION"),
            (nameof(Admin.ImageCategory.Deleted), "DELETED"),
            (nameof(Admin.ImageCategory.CreatedAt), "CREATED_AT"),
            (nameof(Admin.ImageCategory.CreatedBy), "CREATED_BY"),
            (nameof(Admin.ImageCategory.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Admin.ImageCategory.LastModifiedBy), "LAST_MODIFIED_BY"));

        // Nine pairs. Code and Brand are its only columns beyond the shared name, soft-delete and
        // audit set. MasterImage.MainboardId maps to RENTAL_MAINBOARD_ID on VM_MASTER, and
        // PhysicalServer has a Motherboard property mapped to MOTHERBOARD on VM_SERVER. DbSchema
        // relates neither of them to this table; both are just column names stored with their own
        // entities.
        Add<Admin.Mainboard>(map, "RENTAL_MAINBOARD", nameof(Admin.Mainboard.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Admin.Mainboard.Id), "ID"),
            (nameof(Admin.Mainboard.Code), "CODE"),
            (nameof(Admin.Mainboard.Name), "NAME"),
            (nameof(Admin.Mainboard.Brand), "BRAND"),
            (nameof(Admin.Mainboard.Deleted), "DELETED"),
            (nameof(Admin.Mainboard.CreatedAt), "CREATED_AT"),
            (nameof(Admin.Mainboard.CreatedBy), "CREATED_BY"),
            (nameof(Admin.Mainboard.LastModifiedAt), "LAST_MODIFIED_AT"),
            (nameof(Admin.Mainboard.LastModifiedBy), "LAST_MODIFIED_BY"));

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

        // Four pairs, with no soft-delete and no audit columns, so HasDeleted is false.
        // ConfigValue maps to CONFIG_VALUE. The mapping holds only the column's name, so how a
        // value is parsed, and which NAME values exist, are not defined here. After a successful
        // initialization, TryGet(typeof(SystemSetting), out var t) returns true with t.Name
        // SYSTEM_CONFIGURATION and t.KeyColumn ID.
        Add<Admin.SystemSetting>(map, "SYSTEM_CONFIGURATION", nameof(Admin.SystemSetting.Id), "ID", identity: false, deleted: null,
            (nameof(Admin.SystemSetting.Id), "ID"),
            (nameof(Admin.SystemSetting.Name), "NAME"),
            (nameof(Admin.SystemSetting.ConfigValue), "CONFIG_VALUE"),
            (nameof(Admin.SystemSetting.Description), "DESCRIPTION"));

        // Fourteen pairs, all with column names spelled exactly as their properties, including
        // RetryCount, NextRetryAt and LastError. deleted is null, so HasDeleted is false.
        // DeletedColumn still receives the upper-case DELETED placeholder from Add, unlike the
        // mixed-case names such as Id and Status that this table's columns use. The audit columns
        // CreatedAt through LastModifiedBy are also mixed case here, unlike their upper-case
        // counterparts on VM_MACHINE.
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

        // Three pairs. PostaTemplateId uses the same column name as on SEND_EMAIL_QUEUE, and
        // SubjectEventName maps to a column of the same name. It is registered under the
        // Orchestration alias, which resolves to TalbeMex.Core like every prefix, so
        // For(typeof(SendEmailPostaIdMap)) finds it. There is no soft-delete and no audit column,
        // so HasDeleted is false and Columns holds exactly three entries.
        Add<Orchestration.SendEmailPostaIdMap>(map, "SEND_EMAIL_POSTA_ID_MAP", nameof(Orchestration.SendEmailPostaIdMap.Id), "Id", identity: false, deleted: null,
            (nameof(Orchestration.SendEmailPostaIdMap.Id), "Id"),
            (nameof(Orchestration.SendEmailPostaIdMap.SubjectEventName), "SubjectEventName"),
            (nameof(Orchestration.SendEmailPostaIdMap.PostaTemplateId), "PostaTemplateId"));

        // Eight pairs. DeployedAt maps to START_DEPLOY, one of the few names here that differs
        // from its property. Account.PartnerId maps to partner_id on USERS, and
        // GpuPackage.PartnerId maps to PARTNER_ID on RENTAL_SERVICE_PACK. Both match this table's
        // key by name only; no relation is stored. This table has a DELETED soft-delete column but
        // no CreatedAt or LastModified audit pairs.
        Add<Partner>(map, "PARTNER_COMPANY", nameof(Partner.Id), "ID", identity: false, deleted: "DELETED",
            (nameof(Partner.Id), "ID"),
            (nameof(Partner.Name), "NAME"),
            (nameof(Partner.CompanyName), "COMPANY_NAME"),
            (nameof(Partner.Address), "ADDRESS"),
            (nameof(Partner.Phone), "PHONE"),
            (nameof(Partner.Website), "WEBSITE"),
            (nameof(Partner.DeployedAt), "START_DEPLOY"),
            (nameof(Partner.Deleted), "DELETED"));

        // Returns the map with one entry per registered type. With the calls above that is 32
        // entries over 31 table names, since TRANSACTION_HISTORY is used twice, so All yields 32
        // DbTable objects. Execution reaches this point only if every Add passed its property
        // check. Otherwise the exception leaves CreateTables here, and this map is discarded.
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
        // T is the exact type named in each Add call, and it becomes the dictionary key below. For
        // looks up that same exact Type, so registration and lookup must name the same class. The
        // class constraint limits entities to reference types, matching the constraint on For<T>.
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
                // The loop stops at the first property name that fails, so a table with several
                // stale pairs reports only the first one listed. For example, if Wallet had no
                // settable Balance, the message would read: Wallet has no settable property
                // 'Balance' for table USER_RENTAL_WALLET. The keyColumn and deleted arguments are
                // not checked against the pairs, so a key or soft-delete column absent from the
                // list is accepted. Past this check, each pair is stored as a DbColumn built with
                // the column name first and the property second, the reverse of the tuple order.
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
