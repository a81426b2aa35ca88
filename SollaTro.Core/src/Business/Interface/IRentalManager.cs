/*
 * Contract for rented machine operations. It covers machine listing; power control through boot,
 * shutdown, restart and reset; remote access through the gateway, desktop info, WebRTC sessions
 * and RDP files; and lifecycle calls to remove, clone, schedule, configure, change package and
 * create images. It also holds catalog views for service packages, operating systems, masters and
 * software licenses. Each method takes its own request type and returns an ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface IRentalManager
{
    ExecutionResult MachineListView(MachineListViewRequest request);
    ExecutionResult BootMachine(BootMachineRequest request);
    ExecutionResult ShutdownMachine(ShutdownMachineRequest request);
    ExecutionResult RemoteGatewayView(RemoteGatewayViewRequest request);
    ExecutionResult GetRemoteDesktopInfo(GetRemoteDesktopInfoRequest request);
    /// <summary>
    /// Creating a WebRTC session and signaling it are separate calls with separate request types.
    /// </summary>
    ExecutionResult CreateWebRtcSession(CreateWebRtcSessionRequest request);
    ExecutionResult SignalWebRtcSession(SignalWebRtcSessionRequest request);
    ExecutionResult RemoveMachine(RemoveMachineRequest request);
    ExecutionResult ResetMachine(ResetMachineRequest request);
    ExecutionResult RestartMachine(RestartMachineRequest request);
    ExecutionResult CloneMachine(CloneMachineRequest request);
    ExecutionResult SchedulerMachine(SchedulerMachineRequest request);
    ExecutionResult SettingsMachine(SettingsMachineRequest request);
    ExecutionResult SoftwareLicenseView(SoftwareLicenseViewRequest request);
    ExecutionResult TurnOnOffLicense(TurnOnOffLicenseRequest request);
    ExecutionResult DownloadRdpFile(DownloadRdpFileRequest request);
    ExecutionResult ServicePackageView(ServicePackageRequest request);
    ExecutionResult OperatingSystemView(OperatingSystemViewRequest request);
    ExecutionResult MasterListView(MasterListViewRequest request);
    ExecutionResult CreateImage(CreateImageRequest request);
    ExecutionResult ChangePackageMachine(ChangeServicePackageRequest request);
    ExecutionResult GetImageSize(GetImageSizeRequest request);
    /// <summary>
    /// The request type here is named CommandShutdownListViewRequest, not after the method.
    /// </summary>
    ExecutionResult GetListCommandShutdown(CommandShutdownListViewRequest request);
    ExecutionResult RentalRequestCreate(RentalRequestCreateRequest request);
}
