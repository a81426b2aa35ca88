/*
 * Central catalogue of NATS subject strings shared by publishers and subscribers, plus builders
 * for per-user, per-machine and reply subjects. Constants are grouped by prefix: admin.live.
 * dashboard pushes, gpu. machine and user events, talbemex. job and provisioning traffic, desktop.
 * client channels, and a few under license. and api.. Many constants carry NatsSubjectAdminPush,
 * most of them with a permission name, and the email-related ones also carry
 * NatsSubjectEmailTrack. Most builders reject bad input with ArgumentException or
 * ArgumentOutOfRangeException; LicenseMachineState accepts any long.
 */
using TalbeMex.Core.Attributes;

namespace TalbeMex.Core;

public static class NatsSubjects
{
    /// <summary>
    /// NatsStreams.IsLiveFanout classes every admin.live. subject as live fanout through its prefix
    /// check, whatever attributes the subject carries.
    /// </summary>
    public const string AdminLiveDebugPush = "admin.live.debug-push";
    /// <summary>Periodic NAS disk/volume report for admin dashboard.</summary>
    public const string NasStorageReport = "admin.live.nas.report";

    /// <summary>Request an on-demand NAS report (empty payload).</summary>
    public const string NasStorageReportRequest = "admin.live.nas.report-request";

    /// <summary>New or reply activity on a support ticket (admin dashboard + queue table live update).</summary>
    [NatsSubjectAdminPush(Permission = "support.view")]
    public const string AdminSupportTicketChanged = "admin.live.support-tickets.changed";

    /// <summary>
    /// Permission names differ by feature area; GpuNodeStatus and DesktopBroadcastServerReport
    /// carry the attribute without a permission.
    /// </summary>
    [NatsSubjectAdminPush(Permission = "rating.view")]
    public const string AdminRatingCreated = "admin.live.rating.created";

    [NatsSubjectAdminPush(Permission = "reportissue.view")]
    public const string AdminReportIssueCreated = "admin.live.report-issue.created";

    [NatsSubjectAdminPush(Permission = "extraservice.view")]
    public const string AdminExtraServiceCreated = "admin.live.extra-service.created";

    [NatsSubjectAdminPush(Permission = "admin.backups")]
    public const string AdminBackupEvent = "admin.live.backup.event";


    /// <summary>
    /// MachineBoot, MachineShutdown, MachineCommand, MachineReset, both VHDX subjects,
    /// MachineBackup and PowerServerCommand are the eight exact subjects that
    /// NatsStreams.IsAgentFanout matches. The match is exact, so gpu.machine.boot.completed is not
    /// among them.
    /// </summary>
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineBoot = "gpu.machine.boot";
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineShutdown = "gpu.machine.shutdown";
    /// <summary>Machine heartbeat from the agent.</summary>
    public const string MachineHeartbeat = "gpu.machine.heartbeat";
    /// <summary>Domain machine status + execution telemetry for desktop and admin live UI.</summary>
    public const string MachineStatus = "gpu.machine.status";
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineCommand = "gpu.machine.command";
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineReset = "gpu.machine.reset";
    /// <summary>Web → Agent: upload current golden VHDX to the configured golden object.</summary>
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineDownloadVhdx = "gpu.machine.download-vhdx";
    /// <summary>Web → Agent: overwrite current golden VHDX from the configured golden object.</summary>
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineUploadVhdx = "gpu.machine.upload-vhdx";
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineBackup = "gpu.machine.backup";
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineReadyIssues = "gpu.machine.ready-issues";
    /// <summary>
    /// MachineTransferProgress is one of the four exact subjects that IsLiveFanout adds on top of
    /// its prefix and agent checks.
    /// </summary>
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineTransferProgress = "gpu.machine.transfer-progress";
    /// <summary>
    /// These two carry no admin-push attribute, unlike their neighbours.
    /// </summary>
    public const string MachineWindowsActivated = "gpu.machine.windows-activated";
    public const string MachineLicenseBlocked = "gpu.machine.license-blocked";
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string PowerServerCommand = "gpu.power.command";
    /// <summary>
    /// ControlCommand is tagged like the machine commands but is absent from both fanout checks.
    /// </summary>
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string ControlCommand = "gpu.control.command";

    /// <summary>
    /// Of the talbemex.sync. subjects, only DiskSyncCancel is classed as live fanout.
    /// </summary>
    public const string DiskSyncProgress = "talbemex.sync.progress";
    public const string DiskSyncJob = "talbemex.sync.job";
    public const string DiskSyncCancel = "talbemex.sync.cancel";
    /// <summary>
    /// Every talbemex. subject falls under the talbemex.&gt; wildcard of the TALBEMEX stream.
    /// </summary>
    public const string TransferJob = "talbemex.transfer.job";
    public const string ImageJob = "talbemex.image.job";
    public const string ImageJobResult = "talbemex.image.result";
    public const string DataTransferJob = "talbemex.data-transfer.job";
    public const string DataTransferResult = "talbemex.data-transfer.result";
    public const string DataTransferProgress = "talbemex.data-transfer.progress";
    public const string DataTransferDeadLetter = "talbemex.data-transfer.dead-letter";
    public const string NotifyTelegram = "talbemex.notify.telegram";

    /// <summary>NAS user provisioning (request/reply).</summary>
    public const string UserCommand = "talbemex.user.command";

    /// <summary>
    /// NAS session reply prefix (<c>talbemex.user.session.result.{correlationId}</c>).
    /// </summary>
    public const string UserSessionResultPrefix = "talbemex.user.session.result.";

    public const string UserInfoChanged = "talbemex.user.info-changed";

    /// <summary>SFTP user bridge.</summary>
    public const string SftpUser = "talbemex.sftp.user";

    /// <summary>Remote Desktop Gateway users.</summary>
    public const string RdgUser = "talbemex.rdg.user";

    /// <summary>GPU node status heartbeat.</summary>
    [NatsSubjectAdminPush]
    public const string GpuNodeStatus = "gpu.nodes.status";

    /// <summary>Global server report broadcast from admin (<see cref="DesktopBroadcastWildcard"/> on web).</summary>
    [NatsSubjectAdminPush]
    public const string DesktopBroadcastServerReport = "desktop.broadcast.server-report";

    /// <summary>Request server report refresh on live clients.</summary>
    public const string ServerReportRefresh = "api.server-report.refresh";

    /// <summary>Scrolling banner text from admin.</summary>
    public const string DesktopBroadcastBanner = "desktop.broadcast.banner";

    /// <summary>Wildcard for all <c>desktop.broadcast.*</c> subjects.</summary>
    public const string DesktopBroadcastWildcard = "desktop.broadcast.>";

    /// <summary>Per-user balance refresh: <c>desktop.user.{userId}.balance</c>.</summary>
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserBalanceChanged = "desktop.user.*.balance";

    /// <summary>
    /// Each NatsSubjectEmailTrack constant is matched by EmailWorkerSubscribeSubjects: the five
    /// gpu.machine. ones are listed there by name, and every gpu.user. one falls under its
    /// gpu.user.&gt; entry.
    /// </summary>
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineBootCompleted = "gpu.machine.boot.completed";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineRentalPlanCreated = "gpu.machine.rentalplan.created";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineRentalPlanRenewal = "gpu.machine.rentalplan.renewal";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineShutdownStarted = "gpu.machine.shutdown.started";
    /// <summary>
    /// gpu.machine.status.available is one token longer than MachineStatus, so an exact
    /// subscription to gpu.machine.status does not receive it.
    /// </summary>
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "machines.view")]
    public const string MachineAvailable = "gpu.machine.status.available";
    /// <summary>
    /// All gpu.user. constants from here down use the users.view permission, except the two payment
    /// subjects, which use payment.view.
    /// </summary>
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserLowBalance = "gpu.user.balance.low-balance";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserStakingPoint = "gpu.user.balance.staking-point";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserUnstakingPoint = "gpu.user.balance.unstaking-point";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserPasswordChanged = "gpu.user.password.changed";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserRequestPasswordReset = "gpu.user.password.reset-request";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserRequestReactiveAccount = "gpu.user.status.reactive-request";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserCompletedReactiveAccount = "gpu.user.status.reactive-completed";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "payment.view")]
    public const string UserPaymentSucceed = "gpu.user.payment.succeed";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "payment.view")]
    public const string UserPaymentFailed = "gpu.user.payment.failed";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserRegisterWelcome = "gpu.user.register.welcome";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserResendActivation = "gpu.user.register.resend-activation";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserLoginStrangeDevice = "gpu.user.login.strange-device";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserOnboardingCreateImage = "gpu.user.onboarding.create-image";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserOnboardingSetupHelp = "gpu.user.onboarding.setup-help";
    [NatsSubjectEmailTrack]
    [NatsSubjectAdminPush(Permission = "users.view")]
    public const string UserOnboardingFirstRender = "gpu.user.onboarding.first-render";

    /// <summary>
    /// license.software.changed is one of the four exact subjects in IsLiveFanout.
    /// </summary>
    [NatsSubjectAdminPush(Permission = "softwarelicense.view")]
    public const string SoftwareLicenseChanged = "license.software.changed";

    /// <summary>
    /// Each helper yields desktop.user.{userId}.{suffix}. For user 42, DesktopUserBalance gives
    /// desktop.user.42.balance, which the UserBalanceChanged pattern desktop.user.*.balance matches
    /// because * stands for exactly one token.
    /// </summary>
    public static string DesktopUserBalance(string userId) => DesktopUser(userId, "balance");
    public static string DesktopUserNotification(string userId) => DesktopUser(userId, "notification");
    public static string DesktopUserTransfer(string userId) => DesktopUser(userId, "transfer");
    public static string DesktopUserBanner(string userId) => DesktopUser(userId, "banner");
    public static string DesktopUserServerReport(string userId) => DesktopUser(userId, "server-report");
    public static string DesktopUserMachineStatus(string userId) => DesktopUser(userId, "machine-status");
    /// <summary>WebRTC signaling fan-out through the API.</summary>
    public static string WebRtcSignal(int machineId)
    {
        // Machine ids must be positive; 7 gives gpu.machine.7.webrtc.signal, which
        // NatsStreams.IsWebRtcSignaling recognises by its .webrtc.signal substring.
        if (machineId <= 0) throw new ArgumentOutOfRangeException(nameof(machineId));
        return $"gpu.machine.{machineId}.webrtc.signal";
    }

    /// <summary>Per-connection WebRTC request reply channel.</summary>
    public static string WebRtcReply(int machineId, Guid sessionId)
    {
        if (machineId <= 0) throw new ArgumentOutOfRangeException(nameof(machineId));
        // An empty Guid is rejected. The :N format writes the id as 32 hex digits without dashes,
        // which keeps it a single subject token.
        if (sessionId == Guid.Empty) throw new ArgumentOutOfRangeException(nameof(sessionId));
        return $"gpu.machine.{machineId}.webrtc.reply.{sessionId:N}";
    }

    public static string DesktopUserWildcard(string userId)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(userId);
        // The trailing > matches one or more tokens, so desktop.user.42.> receives every subject
        // the DesktopUser helpers build for user 42, but not desktop.user.42 itself.
        return "desktop.user." + userId + ".>";
    }

    public static bool IsDesktopUserSubject(string subject, string userId, string suffix)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(subject);
        // This is an exact ordinal comparison with the built subject; a blank subject, userId or
        // suffix throws instead of returning false.
        return string.Equals(subject, DesktopUser(userId, suffix), StringComparison.Ordinal);
    }

    /// <summary>Subjects the email worker subscribes to.</summary>
    public static readonly string[] EmailWorkerSubscribeSubjects =
    [
        "gpu.user.>",
        MachineBootCompleted,
        MachineRentalPlanCreated,
        MachineRentalPlanRenewal,
        MachineShutdownStarted,
        MachineAvailable
    ];

    /// <summary>
    /// Every per-user helper and IsDesktopUserSubject go through here, so they all share its
    /// blank-argument checks.
    /// </summary>
    private static string DesktopUser(string userId, string suffix)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(userId);
        ArgumentException.ThrowIfNullOrWhiteSpace(suffix);
        return "desktop.user." + userId + "." + suffix;
    }

    /// <summary>Per-machine license state: <c>license.machine.{id}.state</c>.</summary>
    public static string LicenseMachineState(long machineId) => $"license.machine.{machineId}.state";
}
