/*
 * Acts as the entry point for rental operations: job sync control, machine lifecycle, images and
 * storage, licences, remote desktop and WebRTC sessions, scheduling, package changes and lookup
 * views. Every method follows one pattern: it assigns a new CancellationTokenSource to the
 * request, then returns the ExecutionResult of the RentalService method of the same name. The
 * manager keeps no state besides the service it creates in its constructor. As far as this class
 * is concerned, the methods can be called in any order.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Threading;

namespace SollaTro.Core.Business
{
    public class RentalManager : IRentalManager
    {
        /// <summary>
        /// One RentalService per manager, created in the constructor. All methods below share it,
        /// and nothing here reassigns it.
        /// </summary>
        private IRentalService rentalService;
        public RentalManager()
        {
            rentalService = new RentalService();
        }
        /// <summary>
        /// Resync, sync now and cancel each take their own request type, so a caller builds a
        /// separate request object per action.
        /// </summary>
        public ExecutionResult ResyncJobSync(ResyncJobSyncRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.ResyncJobSync(request);
        }
        public ExecutionResult SyncNowJobSync(SyncNowJobSyncRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.SyncNowJobSync(request);
        }
        public ExecutionResult CancelJobSync(CancelJobSyncRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.CancelJobSync(request);
        }
        /// <summary>
        /// Takes the general BaseUserIdRequest rather than a dedicated type. Setting the source
        /// compiles on it, so the CancellationToken member is available at that level.
        /// </summary>
        public ExecutionResult GetJobSyncList(BaseUserIdRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.GetJobSyncList(request);
        }
        public ExecutionResult SyncData(SyncDataRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.SyncData(request);
        }
        public ExecutionResult UpdateMachineInfo(UpdateMachineInfoRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.UpdateMachineInfo(request);
        }
        /// <summary>
        /// Results are passed through untouched; the manager neither filters nor reshapes server
        /// lists.
        /// </summary>
        public ExecutionResult GetServerList(GetServerListRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.GetServerList(request);
        }
        /// <summary>
        /// StopNotifyMachine, ChangeServer and MachineDetails share BaseMachineRequest. Because the
        /// manager writes into the request, reusing one such object across these calls leaves it
        /// holding the source from the latest call.
        /// </summary>
        public ExecutionResult StopNotifyMachine(BaseMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.StopNotifyMachine(request);
        }
        /// <summary>
        /// No validation of the path or image values happens here; whatever the request holds
        /// reaches the service.
        /// </summary>
        public ExecutionResult UpdateVhdxPath(UpdateVhdxPathRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.UpdateVhdxPath(request);
        }
        public ExecutionResult UpdateStorageImage(UpdateStorageImageRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.UpdateStorageImage(request);
        }
        public ExecutionResult ChangeServer(BaseMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.ChangeServer(request);
        }
        /// <summary>
        /// GetListCommand, GetCurrentStaffShift, GetSyncStatistic, GetCommandStatistic and
        /// GetListNasStorage all take the base BaseRequest type. Any request derived from it can be
        /// passed, and each still gets its source replaced.
        /// </summary>
        public ExecutionResult GetListCommand(BaseRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.GetListCommand(request);
        }
        public ExecutionResult GetCurrentStaffShift(BaseRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.GetCurrentStaffShift(request);
        }
        public ExecutionResult GetSyncStatistic(BaseRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.GetSyncStatistic(request);
        }
        public ExecutionResult GetCommandStatistic(BaseRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.GetCommandStatistic(request);
        }
        /// <summary>
        /// The manager adds no checks of its own; the outcome is whatever ExecutionResult the
        /// service produces.
        /// </summary>
        public ExecutionResult CheckUserOrMachine(CheckUserOrMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.CheckUserOrMachine(request);
        }
        public ExecutionResult GetListNasStorage(BaseRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.GetListNasStorage(request);
        }
        public ExecutionResult MachineDetails(BaseMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.MachineDetails(request);
        }
        /// <summary>
        /// Creation requests go straight through; duplicate submissions are not detected at this
        /// layer.
        /// </summary>
        public ExecutionResult RentalRequestCreate(RentalRequestCreateRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.RentalRequestCreate(request);
        }
        public ExecutionResult SoftwareLicenseView(SoftwareLicenseViewRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.SoftwareLicenseView(request);
        }
        /// <summary>
        /// The manager does not choose between on and off; it forwards the request as is.
        /// </summary>
        public ExecutionResult TurnOnOffLicense(TurnOnOffLicenseRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.TurnOnOffLicense(request);
        }
        /// <summary>
        /// Returns the service result like every other method; the manager writes no file to disk.
        /// </summary>
        public ExecutionResult DownloadRdpFile(DownloadRdpFileRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.DownloadRdpFile(request);
        }
        /// <summary>
        /// The lookup views from MasterListView through ServicePackageView each set a new source
        /// and forward. None caches results, so repeated calls reach the service every time.
        /// </summary>
        public ExecutionResult MasterListView(MasterListViewRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.MasterListView(request);
        }
        public ExecutionResult RemoteGatewayView(RemoteGatewayViewRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.RemoteGatewayView(request);
        }
        public ExecutionResult OperatingSystemView(OperatingSystemViewRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.OperatingSystemView(request);
        }
        public ExecutionResult MachineListView(MachineListViewRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.MachineListView(request);
        }
        public ExecutionResult ServicePackageView(ServicePackageRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.ServicePackageView(request);
        }
        /// <summary>
        /// GetImageSize and CreateImage use different request types. The size lookup is a separate
        /// call the caller makes, not a step CreateImage runs here.
        /// </summary>
        public ExecutionResult GetImageSize(GetImageSizeRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.GetImageSize(request);
        }
        public ExecutionResult GetListCommandShutdown(CommandShutdownListViewRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.GetListCommandShutdown(request);
        }
        public ExecutionResult CreateImage(CreateImageRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.CreateImage(request);
        }
        /// <summary>
        /// Boot, shutdown and restart are independent calls. The manager keeps no record of machine
        /// power state, so sequencing them rests with the caller and the service.
        /// </summary>
        public ExecutionResult BootMachine(BootMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.BootMachine(request);
        }
        public ExecutionResult ShutdownMachine(ShutdownMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.ShutdownMachine(request);
        }
        /// <summary>
        /// GetRemoteDesktopInfo, CreateWebRtcSession and SignalWebRtcSession share no state in this
        /// class. Anything linking them must travel inside the requests or be held by the service.
        /// </summary>
        public ExecutionResult GetRemoteDesktopInfo(GetRemoteDesktopInfoRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.GetRemoteDesktopInfo(request);
        }
        public ExecutionResult CreateWebRtcSession(CreateWebRtcSessionRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.CreateWebRtcSession(request);
        }
        public ExecutionResult SignalWebRtcSession(SignalWebRtcSessionRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.SignalWebRtcSession(request);
        }
        /// <summary>
        /// SchedulerMachine and SettingsMachine forward their requests; no schedule or setting
        /// values are validated here.
        /// </summary>
        public ExecutionResult SchedulerMachine(SchedulerMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.SchedulerMachine(request);
        }
        public ExecutionResult SettingsMachine(SettingsMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.SettingsMachine(request);
        }
        /// <summary>
        /// Forwards at once; the manager asks for no confirmation and keeps no record of removed
        /// machines.
        /// </summary>
        public ExecutionResult RemoveMachine(RemoveMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.RemoveMachine(request);
        }
        /// <summary>
        /// Takes ChangeServicePackageRequest, not the ServicePackageRequest used by
        /// ServicePackageView.
        /// </summary>
        public ExecutionResult ChangePackageMachine(ChangeServicePackageRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.ChangePackageMachine(request);
        }
        /// <summary>
        /// CloneMachine, ResetMachine and RestartMachine follow the same pattern: a new source,
        /// then the service's method of the same name.
        /// </summary>
        public ExecutionResult CloneMachine(CloneMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.CloneMachine(request);
        }
        public ExecutionResult ResetMachine(ResetMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.ResetMachine(request);
        }
        public ExecutionResult RestartMachine(RestartMachineRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return rentalService.RestartMachine(request);
        }
    }
}
