using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.App.Services.LoadingOverlay;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// ViewModel for the deactivate (fixed-rental stop) confirmation dialog.
/// </summary>
public sealed partial class DeactivateMachineDialogViewModel : DialogViewModelBase<DeactivateMachineDialogResult>
{
    private readonly IFixedRentalManager _fixedRentalManager;
    private readonly ISessionService _session;
    private readonly ILoadingOverlayService _loadingOverlay;
    private readonly ILocalizationService _loc;

    public DeactivateMachineDialogViewModel(IFixedRentalManager fixedRentalManager, ISessionService session, ILoadingOverlayService loadingOverlay, ILocalizationService loc)
    {
        _fixedRentalManager = fixedRentalManager;
        _session = session;
        _loadingOverlay = loadingOverlay;
        _loc = loc;
    }

    [ObservableProperty]
    private MachineDto? _machine;

    public void Initialize(MachineDto machine)
    {
        Machine = machine;
    }

    [RelayCommand]
    private void Confirm()
    {
        // With no machine set, Confirm does nothing and the dialog stays open.
        if (Machine == null) return;
        // The local keeps the machine chosen at confirm time for the background task, whatever
        // Machine holds later.
        var machine = Machine;

        // Close the dialog IMMEDIATELY — no blocking API call.
        Close(new DeactivateMachineDialogResult(false));

        // The task is not awaited, so Confirm returns right after closing; the finally block hides
        // the overlay and sends the refresh.
        _ = DeactivateInBackgroundAsync(machine);
    }

    /// <summary>
    /// Runs the fixed-rental deactivation API call in a background task.
    /// On completion shows a success or error notification, then fires <see cref="MachineListChangedMessage"/>
    /// so the machine list refreshes on success or failure.
    /// </summary>
    private async Task DeactivateInBackgroundAsync(MachineDto machine)
    {
        // Show the shared loading overlay
        _loadingOverlay.Show(_loc["Machine.Deactivate.Progress"]);

        try
        {
            var reqDeactivate = new FixedRentalDeactivateRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                ListMachineId = new long[] { machine.Id }
            };

            // Task.Run keeps the synchronous manager call off the UI thread, so the overlay can
            // render while it runs.
            var deactivateJson = ExtractApiJson(await Task.Run(
                () => _fixedRentalManager.FixedRentalDeactivate(reqDeactivate)));

            // A null payload is reported as an unreachable server; the early return still runs the
            // finally block.
            if (deactivateJson == null)
            {
                Notify(_loc["Machine.Common.ServerUnreachable"], Messaging.NotificationLevel.Error);
                return;
            }

            var deactivateResponse = JsonConvert.DeserializeObject<DeactivateMachineResponse>(deactivateJson);
            // Only an exact, case-sensitive "SUCCESS" counts as success; a null response or any
            // other message is a failure.
            var deactivateSuccess = deactivateResponse?.Message == "SUCCESS";
            Notify(deactivateSuccess
                    ? string.Format(_loc["Machine.Deactivate.SuccessFormat"], machine.Name)
                    : _loc["Machine.Deactivate.Failed"],
                deactivateSuccess ? Messaging.NotificationLevel.Success : Messaging.NotificationLevel.Error);
        }
        finally
        {
            // Always hide the overlay and notify the list to refresh,
            // regardless of whether the dialog was open or already closed.
            _loadingOverlay.Hide();
            WeakReferenceMessenger.Default.Send(new MachineListChangedMessage());
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        // A null result marks cancellation; Confirm always closes with a non-null result.
        Close(null);
    }
}
