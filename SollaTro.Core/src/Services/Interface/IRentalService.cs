/*
 * Machine rental operations, all returning ExecutionResult: machine details and lifecycle commands
 * (boot, shutdown, restart, reset, clone, remove), storage and image paths, sync jobs, list views,
 * remote desktop and WebRTC sessions, scheduling, packages and software licenses. Each method
 * takes a single request, and several share the base request types instead of declaring their own.
 * The interface fixes no call order among them.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface IRentalService
{
    /// <summary>
    /// MachineDetails, ChangeServer and StopNotifyMachine all take BaseMachineRequest, so their
    /// signatures require nothing beyond what that base type defines.
    /// </summary>
    ExecutionResult MachineDetails(BaseMachineRequest request);
    ExecutionResult GetListNasStorage(BaseRequest request);
    ExecutionResult CheckUserOrMachine(CheckUserOrMachineRequest request);
    /// <summary>
    /// These statistics reads, the staff-shift read and the command list take only BaseRequest,
    /// with no method-specific request type.
    /// </summary>
    ExecutionResult GetCommandStatistic(BaseRequest request);
    ExecutionResult GetSyncStatistic(BaseRequest request);
    ExecutionResult GetCurrentStaffShift(BaseRequest request);
    ExecutionResult GetListCommand(BaseRequest request);
    ExecutionResult ChangeServer(BaseMachineRequest request);
    ExecutionResult UpdateStorageImage(UpdateStorageImageRequest request);
    ExecutionResult UpdateVhdxPath(UpdateVhdxPathRequest request);
    ExecutionResult StopNotifyMachine(BaseMachineRequest request);
    ExecutionResult GetServerList(GetServerListRequest request);
    ExecutionResult UpdateMachineInfo(UpdateMachineInfoRequest request);
    ExecutionResult SyncData(SyncDataRequest request);
    /// <summary>
    /// Unlike its neighbours, GetJobSyncList takes a BaseUserIdRequest; the cancel, sync-now and
    /// resync calls that follow each have their own request type.
    /// </summary>
    ExecutionResult GetJobSyncList(BaseUserIdRequest request);
    ExecutionResult CancelJobSync(CancelJobSyncRequest request);
    ExecutionResult SyncNowJobSync(SyncNowJobSyncRequest request);
    ExecutionResult ResyncJobSync(ResyncJobSyncRequest request);
    ExecutionResult MachineListView(MachineListViewRequest request);
    ExecutionResult MasterListView(MasterListViewRequest request);
    ExecutionResult OperatingSystemView(OperatingSystemViewRequest request);
    ExecutionResult RemoteGatewayView(RemoteGatewayViewRequest request);
    ExecutionResult ServicePackageView(ServicePackageRequest request);
    ExecutionResult GetImageSize(GetImageSizeRequest request);
    ExecutionResult GetListCommandShutdown(CommandShutdownListViewRequest request);
    ExecutionResult CreateImage(CreateImageRequest request);
    ExecutionResult RemoveMachine(RemoveMachineRequest request);
    ExecutionResult BootMachine(BootMachineRequest request);
    ExecutionResult ShutdownMachine(ShutdownMachineRequest request);
    ExecutionResult GetRemoteDesktopInfo(GetRemoteDesktopInfoRequest request);
    /// <summary>
    /// CreateWebRtcSession and SignalWebRtcSession are separate calls with separate request types,
    /// and the interface itself does not tie a signal to a created session.
    /// </summary>
    ExecutionResult CreateWebRtcSession(CreateWebRtcSessionRequest request);
    ExecutionResult SignalWebRtcSession(SignalWebRtcSessionRequest request);
    ExecutionResult SchedulerMachine(SchedulerMachineRequest request);
    ExecutionResult SettingsMachine(SettingsMachineRequest request);
    ExecutionResult ChangePackageMachine(ChangeServicePackageRequest request);
    ExecutionResult CloneMachine(CloneMachineRequest request);
    ExecutionResult ResetMachine(ResetMachineRequest request);
    ExecutionResult RestartMachine(RestartMachineRequest request);
    ExecutionResult DownloadRdpFile(DownloadRdpFileRequest request);
    ExecutionResult SoftwareLicenseView(SoftwareLicenseViewRequest request);
    ExecutionResult TurnOnOffLicense(TurnOnOffLicenseRequest request);
    ExecutionResult RentalRequestCreate(RentalRequestCreateRequest request);
    /// <summary>
    /// Takes only BaseRequest and reports its answer through ExecutionResult rather than as a bool.
    /// </summary>
    ExecutionResult IsDemoImageEnabled(BaseRequest request);
}
