/*
 * Holds the relative endpoint segments as string constants, grouped into feature regions; a caller
 * joins one with a talbeMexPrefix route to form a request path. Values have no leading slash, and
 * some span several levels, such as TokenAuth/Authenticate or two-factor/enable. Several values
 * are empty, which makes the prefix alone the target. Because the class holds only const strings,
 * each value is inlined at compile time into any code that uses it, so changing one needs
 * dependent assemblies rebuilt.
 */
#nullable disable
namespace SollaTro.Core.Constants.Requests;

/// <summary>
/// Relative endpoint segments; each is appended to one of the route prefixes in talbeMexPrefix.
/// Several names share one value (for example "params", "two-factor", "remote-desktop"), so a path
/// alone does not identify an operation; the HTTP verb or prefix tells them apart.
/// </summary>
public class talbeMexPath
{
    #region Support

        /// <summary>
        /// LoginSystem is login-support-tools, distinct from the User region's plain login, so the
        /// two never collide even under one prefix.
        /// </summary>
        public const string LoginSystem = "login-support-tools";
        public const string MachineDetails = "machine-details";
        public const string GetListNasStorage = "get-list-nas-storage";
        public const string UserDetails = "user-details";
        public const string UpdateUserInfo = "update-user-info";
        
        /// <summary>
        /// UpdateUserInfoSupport repeats the value of UpdateUserInfo above, so the two routes
        /// coincide; editing one value without the other would make them diverge.
        /// </summary>
        public const string UpdateUserInfoSupport = "update-user-info";

        public const string SyncData = "sync-data";

        public const string CheckUserOrMachine = "check-user-or-machine";
        public const string GetCommandStatistic = "get-command-statistic";
        public const string GetSyncStatistic = "get-sync-statistic";
        public const string GetCurrentStaffShift = "get-current-staff-shift";
        public const string GetListCommand = "get-list-command";
        public const string GetValidMacAddress = "get-valid-mac-address";
        public const string ChangeServer = "change-server";
        public const string UpdateStorageImage = "update-storage-image";
        public const string UpdateVhdxPath = "update-vhdx-path";
        public const string StopNotifyMachine = "stop-notify-machine";
        public const string GetServerList = "get-server-list";
        public const string UpdateMachineInfo = "update-machine-info";
        public const string GetJobSyncList = "get-job-sync-list";
        public const string CancelJobSync = "cancel-job-sync";
        public const string SyncNowJobSync = "sync-now-job-sync";
        public const string ResyncJobSync = "resync-job-sync";

        /// <summary>
        /// These six document segments share names with AdminManager's document methods (GetAll,
        /// Update, Create, CheckExist, Delete, Find). Each has its own value, so none of them needs
        /// the HTTP verb to be told apart.
        /// </summary>
        public const string GetAllDocument = "get-all-document";
        public const string UpdateDocument = "update-document";
        public const string CreateDocument = "create-document";
        public const string CheckExistDocument = "check-exist-document";
        public const string DeleteDocument = "delete-document";
        public const string FindDocument = "find-document";

    #endregion

    #region Ticket

        /// <summary>
        /// Unlike the rest, this segment is PascalCase with no hyphens.
        /// talbeMexPrefix.TicketProfile is /Profile/, outside /api/; joined to it, this segment
        /// gives /Profile/GetProfilePictureByUser.
        /// </summary>
        public const string GetProfilePictureByUser = "GetProfilePictureByUser";

        /// <summary>
        /// Ticket segments are multi-level paths. After the /api/ Ticket prefix, this one becomes
        /// /api/TokenAuth/Authenticate, and the services/app/... forms likewise nest several
        /// folders under that one prefix.
        /// </summary>
        public const string GetTokenTicket = "TokenAuth/Authenticate";
        public const string RefreshTokenTicket = "TokenAuth/RefreshToken";
        /// <summary>
        /// GetAll ends four paths here (TicketsAppSSOService, TicketTimelinesAppSSOService,
        /// TicketCommentsAppSSOService, AttachmentsAppSSOService); the service folder, not the
        /// final segment, picks the operation.
        /// </summary>
        public const string GetAllTicket = "services/app/TicketsAppSSOService/GetAll";
        public const string UpdateStatusTicket = "services/app/TicketsAppSSOService/ChangeStatus";
        public const string AcceptTicket = "services/app/TicketsAppSSOService/Accept";
        public const string GetTimelineById = "services/app/TicketTimelinesAppSSOService/GetAll";
        public const string GetCommentById = "services/app/TicketCommentsAppSSOService/GetAll";
        public const string GetAttachmentById = "services/app/AttachmentsAppSSOService/GetAll";
        public const string ViewAttachmentById = "services/app/AttachmentsAppSSOService/GetImageById";
        public const string CreateCommentTicket = "services/app/TicketCommentsAppSSOService/CreateOrEdit";
        public const string GetTicketForView = "services/app/TicketsAppSSOService/GetTicketForView";
        public const string GetListUserTeam = "services/app/TicketsAppSSOService/GetAllUsersForTableDropdown";
        public const string ForwardTicket = "services/app/TicketsAppSSOService/Forward";
        public const string GetListChats = "services/app/ChatAppSSOService/GetUserChatFriendsWithSettings";
        public const string GetListMessages = "services/app/ChatAppSSOService/GetUserChatMessages";
        public const string GetUserInfo = "services/app/Session/GetCurrentLoginInformations";
        public const string GetNumberTicketByTeam = "services/app/DashboardsAppSSOService/ReportByTeam";
        public const string GetNumberTicketByDate = "services/app/DashboardsAppSSOService/ReportByDay";
        public const string GetCountTicket = "services/app/DashboardsAppSSOService/QuantityStatistics";
        /// <summary>
        /// LiveChat_GetListMessages ends with a slash and LiveChat_SaveMessage does not, so text
        /// appended to the first joins as a new path step. With the /api/ LiveChat prefix they give
        /// /api/messages/ and /api/messages.
        /// </summary>
        public const string LiveChat_GetListTickets = "rooms";
        public const string LiveChat_GetListMessages = "messages/";
        public const string LiveChat_SaveMessage = "messages";

        #endregion

    #region User

    /// <summary>
    /// User-region segments are short single words. RefreshToken is just refresh and
    /// UserInformation is me; both share names with AdminManager methods.
    /// </summary>
    public const string Login = "login";
    public const string Register = "register";
    public const string ForgotPassword = "forgot-password";
    public const string ChangePassword = "change-password";
    public const string UserInformation = "me";
    public const string UpdateVersionApp = "update-version";
    public const string AppHeartbeat = "heartbeat";
    public const string UpdateTypeNetwork = "update-network";
    public const string RefreshToken = "refresh";
    /// <summary>
    /// GetParamsByType, GetParamByTypeAndName and GetParamsByTypeAndcode are one string, params, so
    /// any difference between the three lookups has to come from outside the path segment.
    /// </summary>
    public const string GetParamsByType = "params";
    public const string GetParamByTypeAndName = "params";
    public const string GetParamsByTypeAndcode = "params";
    public const string ReactivateAccount = "reactivate";
    public const string ReSendActiveEmail = "resend-activation";
    /// <summary>
    /// Tracking1 and Tracking2 are two-level paths that differ only in the final number, for
    /// example /api/v1/app/auth/tracking/1 if placed under the User prefix.
    /// </summary>
    public const string Tracking1 = "tracking/1";
    public const string Tracking2 = "tracking/2";

   /// <summary>
   /// collaborator information
   /// </summary>
    public const string ProfileSettingsView = "profile-settings";
    /// <summary>
    /// Each settings pair in this region (profile, invoice, notification, email) uses one value for
    /// both View and Modify, so the read and the write share a URL.
    /// </summary>
    public const string ProfileSettingsModify = "profile-settings";

    public const string GetMessageTechLivechat = "get-message-tech-livechat";
    public const string InsertMessageTechLivechat = "insert-message-tech-livechat";

    /// <summary>
    ///  invoice information
    /// </summary>
    public const string InvoiceBillingSettingsView = "invoice-settings";
    public const string InvoiceBillingSettingsModify = "invoice-settings";

    public const string NotificationSettingsView = "notification-settings";
    public const string NotificationSettingsModify = "notification-settings";

    /// <summary>
    /// Email notification
    /// </summary>
    public const string EmailSettingsView = "email-settings";
    public const string EmailSettingsModify = "email-settings";

    #endregion

    #region Rental

    /// <summary>
    /// machine list
    /// </summary>
    public const string MachineListView = "machines";
    /// <summary>
    /// Appended to /api/v1/app/rental/, MachineListView and ServerReportView give
    /// /api/v1/app/rental/machines and /api/v1/app/rental/server-report.
    /// </summary>
    public const string ServerReportView = "server-report";

    public const string GetRentalNewsActive = "get-news-active";
    public const string GetImportantNews = "get-important-news";

    /// <summary>
    /// create machine
    /// </summary>
    public const string MasterListView = "masters";
    public const string OperatingSystemListView = "operating-systems";
    public const string RemoteGatewayListView = "remote-gateways";
    public const string ServicePackageView = "packages";
    public const string GetImageSize = "get-image-size";
    /// <summary>
    /// CreateImage's value, create-image, recurs as FixedRentalCreateImage, so these two differ
    /// only by the prefix they are joined to.
    /// </summary>
    public const string CreateImage = "create-image";

    /// <summary>
    /// machine action
    /// </summary>
    public const string CommandShutdownListView = "shutdown-command-list-view";

    /// <summary>
    /// Machine actions are single verbs. GetRemoteDesktopInfo and DownloadRemoteDesktop both equal
    /// remote-desktop, and SettingsMachine's settings recurs as FixedRentalSettings.
    /// </summary>
    public const string BootMachine = "boot";
    public const string ShutdownMachine = "shutdown";
    public const string GetRemoteDesktopInfo = "remote-desktop";
    public const string SchedulerMachine = "scheduler";
    public const string SettingsMachine = "settings";
    public const string RemoveMachine = "remove";
    public const string ChangeServicePackage = "change-package";
    public const string CloneImage = "clone";
    public const string ResetMachine = "reset";
    public const string RestartMachine = "restart";
    public const string DownloadRemoteDesktop = "remote-desktop";

    /// <summary>
    /// license
    /// </summary>
    public const string SoftwareLicenseView = "software-licenses";

    /// <summary>
    /// TurnOnOffLicense uses one segment, license, for both directions, so the path is the same
    /// whichever way the license is switched.
    /// </summary>
    public const string TurnOnOffLicense = "license";
    public const string RentalRequestCreate = "request";

    public const string IsDemoImageEnabled = "demo-image";

    #endregion

    #region Sync

    /// <summary>
    /// GetJobSync is empty, so joined to the Sync prefix the request targets /api/v1/app/sync/
    /// itself; the other sync segments sit one level below it.
    /// </summary>
    public const string GetJobSync = "";
    public const string GetStorageX = "get-softwares-x-drive";
    public const string SearchStorageX = "search-softwares-x-drive";
    public const string UpdateHistory = "update-gpuhubsync-history";
    public const string UpdateStatusHistory = "update-status-gpuhubsync-history";
    public const string UpdateSizeHistory = "update-size-gpuhubsync-history";
    public const string UpdateStorageZ = "update-storage-z";
    public const string AddDetectChangeItem = "add-detect-change-item";
    public const string GetDetectChangeItem = "get-detect-change-item";

    #endregion

    #region TransferWithImage

    /// <summary>
    /// Transfer-with-image segments spell out the whole action, so every name here has a distinct
    /// value and none relies on the HTTP verb.
    /// </summary>
    public const string AbortJobMountImage = "abort-job-mount-image";
    public const string AbortJobDismountImage = "abort-job-dismount-image";
    public const string AddJobTransferWithImage = "add-job-transfer-with-image";
    public const string RetryJobTransferWithImage = "retry-job-transfer-with-image";
    public const string UpdateStatusJobTransferWithImage = "update-status-job-transfer-with-image";
    public const string CancelJobTransferWithImage = "cancel-job-transfer-with-image";
    public const string DeleteJobTransferWithImage = "delete-job-transfer-with-image";
    public const string DeleteAllJobTransferWithImage = "delete-all-job-transfer-with-image";
    public const string GetJobTransferWithImageByToken = "get-job-transfer-with-image-by-token";
    public const string GetJobTransferWithImageByMachineId = "get-job-transfer-with-image-by-machine-id";
    public const string GetImageMountingByMachineId = "get-image-mounting-by-machine-id";
    public const string DeleteImageMountingByMachineId = "delete-image-mounting-by-machine-id";
    public const string DeleteAllJobTransferDone = "delete-all-job-transfer-done";
    public const string UpdateLastModifiedImageMountingByMachineId = "update-lastmodified-image-mounting-by-machine-id";
    public const string GetImageMountingByToken = "get-image-mounting-by-token";

    #endregion

    #region Developer

    /// <summary>
    /// GetInfoDeveloperApi is empty and targets the Developer prefix itself.
    /// RemoveRestrictionsDeveloperApi nests under the add segment, giving restriction and
    /// restriction/remove, for example /api/v1/app/developer/restriction/remove.
    /// </summary>
    public const string EnableDeveloperApi = "enable";
    public const string GetInfoDeveloperApi = "";
    public const string AddRestrictionsDeveloperApi = "restriction";
    public const string RemoveRestrictionsDeveloperApi = "restriction/remove";

    #endregion

    #region Notifications

    /// <summary>
    /// NotificationsView is empty, so the list sits at the prefix itself; the mark and remove
    /// actions each add one word: read, read-all or remove.
    /// </summary>
    public const string NotificationsView = "";
    public const string NotificationsRemoveStatus = "remove";
    public const string NotificationsMarkStatus = "read";
    public const string NotificationsMarkAllRead = "read-all";

    #endregion

    #region Billing

    /// <summary>
    /// Billing
    /// </summary>
    public const string BillingHistoryView = "history";

    /// <summary>
    /// export appears three times across regions (BillingEditInfoExport, TransactionExportInvoice,
    /// InvoiceEditInfoExport), and only the prefix separates them, for example
    /// /api/v1/app/billing/export versus /api/v1/app/transaction/export.
    /// </summary>
    public const string BillingDashboardView = "summary";
    public const string BillingEditInfoExport = "export";
    public const string DownloadInvoice = "invoice";

    #endregion

    #region Transaction

    /// <summary>
    /// TransactionRechargeHistoryView is empty, so recharge history sits at the Transaction prefix
    /// itself, while coupons, export and no-receipts sit one level below.
    /// </summary>
    public const string TransactionRechargeHistoryView = "";
    public const string TransactionCouponHistoryView = "coupons";
    public const string TransactionExportInvoice = "export";
    public const string TransactionNoReceipts = "no-receipts";

    #endregion

    #region ChatWodHistory

    /// <summary>
    /// GetListMessagesByUser and GetMessageByConversationId are both empty. Both hit the
    /// ChatwootHistory prefix root, /api/v1/app/chat/, and the segment does not tell them apart;
    /// only GetListConversationsByUser adds conversations.
    /// </summary>
    public const string GetListMessagesByUser = "";
    public const string GetListConversationsByUser = "conversations";
    public const string GetMessageByConversationId = "";

    #endregion

    #region Payment

    /// <summary>
    /// Payment
    /// </summary>
    public const string GetPaymentConditional = "conditional";

    /// <summary>
    /// CreatePayment and PromotionBannerView are both empty. GetPaymentConditional's conditional is
    /// also the value of CheckConditionalCreate in the Snapshot region.
    /// </summary>
    public const string CreatePayment = "";
    public const string ApplyCoupon = "coupon";
    public const string PromotionView = "promotion-basic-view";
    public const string PromotionBannerView = "";
    public const string PaymentCalculate = "calculate";

    #endregion

    #region Invoice

    /// <summary>
    /// Invoice
    /// </summary>
    public const string InvoiceEditInfoExport = "export";

    #endregion

    #region ExtraService

    /// <summary>
    /// Extra Service
    /// </summary>
    public const string ExtraServiceCreateRequest = "";

    /// <summary>
    /// ExtraServiceCreateRequest and ExtraServiceHistoryView are both empty, so creating and
    /// listing share the prefix URL; only the port check adds a segment, port-available.
    /// </summary>
    public const string ExtraServiceCheckPort = "port-available";
    public const string ExtraServiceHistoryView = "";

    #endregion

    #region FixedRental

    /// <summary>
    /// Fixed Rental
    /// </summary>
    public const string FixedRentalCreate = "";

    /// <summary>
    /// FixedRentalCreate is empty; the others each add one segment, and two of them (create-image,
    /// settings) also appear in the Rental region.
    /// </summary>
    public const string FixedRentalCreateImage = "create-image";
    public const string FixedRentalDeactivate = "deactivate";
    public const string FixedRentalRenewal = "renewal";
    public const string FixedRentalRenewalMachine = "renewal-machine";
    public const string FixedRentalSettings = "settings";

    #endregion

    #region Snapshot

    /// <summary>
    /// Snapshot
    /// </summary>
    public const string GetSnapshotList = "";

    /// <summary>
    /// GetSnapshotList and CreateSnapshot are both empty and share the Snapshot prefix URL; update,
    /// remove and restore each add one segment.
    /// </summary>
    public const string CheckConditionalCreate = "conditional";
    public const string CreateSnapshot = "";
    public const string UpdateSnapshot = "update";
    public const string RemoveSnapshot = "remove";
    public const string RestoreSnapshot = "restore";

    #endregion

    #region Rating

    /// <summary>
    /// rating
    /// </summary>
    public const string RatingSubmit = ""; 

    #endregion

    #region AI Tool

    /// <summary>
    /// AI Tool
    /// </summary>
    public const string TextToImage = "text-to-image";
    /// <summary>
    /// With the Ai prefix, the two AI segments give /api/v1/app/ai/text-to-image and
    /// /api/v1/app/ai/image-to-image.
    /// </summary>
    public const string ImageToImage = "image-to-image";

    #endregion

    #region Two-Factor-Authen

    /// <summary>
    /// GetIsEnableTwoFactorAuthentication and GetEnableTwoFactorAuthentication are both two-factor;
    /// enable, disable and precheck hang beneath it, as in two-factor/enable.
    /// </summary>
    public const string GetIsEnableTwoFactorAuthentication = "two-factor";
    public const string GetEnableTwoFactorAuthentication = "two-factor";
    public const string PostEnableTwoFactorAuthentication = "two-factor/enable";
    public const string PostDisableTwoFactorAuthentication = "two-factor/disable";
    public const string PrecheckTwoFactorEnabled = "two-factor/precheck";

    #endregion

    #region Staking Point 

    /// <summary>
    ///  Staking Point
    /// </summary>
    public const string StakingPoint_GetActiveCampaign = "campaigns";
    /// <summary>
    /// Two pairs collide here: GetActiveCampaign and GetTransactionOfCampaign are both campaigns,
    /// and GetDetailTransaction and GetTransactionOfUser are both transactions, so each pair shares
    /// one segment.
    /// </summary>
    public const string StakingPoint_GetActivePolicy = "policy";
    public const string StakingPoint_GetActiveTime = "time";
    public const string StakingPoint_GetDetailTransaction = "transactions";
    public const string StakingPoint_GetTransactionOfCampaign = "campaigns";
    public const string StakingPoint_GetTransactionOfUser = "transactions";
    public const string StakingPoint_StakeTransaction = "stake";
    public const string StakingPoint_UnstakeTransaction = "unstake";
    public const string StakingPoint_GetBalance = "balance";

    #endregion

    #region Credit Back Points

    /// <summary>
    /// Credit Back Points
    /// </summary>
    public const string CreditbackEstimate = "estimate";

    /// <summary>
    /// CreditbackTotalPointback is empty and targets the Creditback prefix itself; history matches
    /// BillingHistoryView's value and differs from it only by prefix.
    /// </summary>
    public const string CreditbackHistoryView = "history";
    public const string CreditbackDashboardHighlight = "highlight";
    public const string CreditbackTotalPointback = "";

    #endregion

    #region Promotion

    /// <summary>
    /// Promotion segments are distinct hyphenated words, for example
    /// /api/v1/app/promotion/active-promotions once joined to the Promotion prefix.
    /// </summary>
    public const string PromotionGetActiveLoginBanners = "active-login-banners";
    public const string PromotionApps_GetActivePromotionPopup = "active-promotion-popup";
    public const string PromotionGetActivePromotion = "active-promotions";
    public const string PromotionGetAvailableCouponVoucher = "available-vouchers";
    public const string PromotionGetMyCouponVoucher = "my-vouchers";
    public const string PromotionGetSurveyQuestion = "survey-questions";
    public const string PromotionRedeemBuyVoucher = "redeem-voucher";
    public const string PromotionSubmitCouponShowcase = "showcase";

    #endregion
}
