/*
 * Runs a confirmation dialog for restarting one machine. Initialize sets the machine, Confirm
 * sends a restart request on a worker thread, reads the JSON reply, shows a notification and
 * closes with whether the server answered "SUCCESS", and Cancel closes with null.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;
using Newtonsoft.Json;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public sealed partial class RestartMachineDialogViewModel : DialogViewModelBase<RestartMachineDialogResult>
{
    private readonly IRentalManager _rentalManager;
    private readonly ISessionService _session;
    private readonly ILocalizationService _loc;

    /// <summary>
    /// Setting Machine also raises change notification for MachineInfo, which builds a new
    /// MachineDetailViewModel on every read.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MachineInfo))]
    private MachineDto? _machine;

    /// <summary>The machine card shown in the dialog.</summary>
    public MachineDetailViewModel? MachineInfo => Machine is null ? null : new MachineDetailViewModel(Machine);

    public RestartMachineDialogViewModel(IRentalManager rentalManager, ISessionService session, ILocalizationService loc)
    {
        _rentalManager = rentalManager;
        _session = session;
        _loc = loc;
    }

    /// <summary>
    /// Confirm does nothing until this has been called with a machine.
    /// </summary>
    public void Initialize(MachineDto machine)
    {
        Machine = machine;
    }

    [RelayCommand]
    private async Task Confirm()
    {
        if (Machine is null)
        {
            return;
        }

        try
        {
            IsBusy = true;
            // When the session has no access token, an empty string is sent in its place.
            var request = new RestartMachineRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                MachineId = Machine.Id
            };

            // Task.Run moves the RestartMachine call onto a thread-pool thread instead of the
            // caller's.
            var result = await Task.Run(() => _rentalManager.RestartMachine(request));
            var json = ViewModelBase.ExtractApiJson(result);
            // A null extraction counts as an unreachable server, and the dialog closes with a
            // false result.
            if (json is null)
            {
                ViewModelBase.Notify(_loc["Machine.Common.ServerUnreachable"], Messaging.NotificationLevel.Error);
                Close(new RestartMachineDialogResult(false));
                return;
            }

            var resp = JsonConvert.DeserializeObject<RestartMachineResponse>(json);
            // Only an exact, case-sensitive "SUCCESS" counts, so a null response or "success" is a
            // failure.
            var success = resp?.Message == "SUCCESS";
            ViewModelBase.Notify(success
                ? string.Format(_loc["Machine.Common.RestartingFormat"], Machine.Name)
                : _loc["Machine.Restart.Failed"],
                success ? Messaging.NotificationLevel.Success : Messaging.NotificationLevel.Error);
            Close(new RestartMachineDialogResult(success));
        }
        finally
        {
            // Runs after the unreachable-server return and after any exception, so IsBusy does not
            // stay set.
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        // Closing with null lets callers tell a cancel apart from a failed restart, which closes
        // with false.
        Close(null);
    }
}
