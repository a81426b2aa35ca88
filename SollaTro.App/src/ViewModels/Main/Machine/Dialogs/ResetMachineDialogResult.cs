using System.Threading.Tasks;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs
{
    /// <summary>
    /// Result of a reset attempt: <c>true</c> → the server confirmed the reset;
    /// <c>false</c> → the reset failed.
    /// </summary>
    public sealed record ResetMachineDialogResult(bool Reset);


    /// <summary>ViewModel of the "Reset this machine?" confirmation dialog; carries <see cref="MachineDto"/> context.</summary>
    public sealed partial class ResetMachineDialogViewModel : DialogViewModelBase<ResetMachineDialogResult>
    {
        private readonly IRentalManager _rentalManager;
        private readonly ISessionService _session;
        private readonly ILocalizationService _loc;

        /// <summary>Target machine ([ObservableProperty] → <c>Machine</c>); null when not set.</summary>
        [ObservableProperty]
        private MachineDto? _machine;


        public ResetMachineDialogViewModel(IRentalManager rentalManager, ISessionService session, ILocalizationService loc)
        {
            _rentalManager = rentalManager;
            _session = session;
            _loc = loc;
        }

        /// <summary>Called before the dialog is shown so the dialog has the <see cref="MachineDto"/> context.</summary>
        public void Initialize(MachineDto machine)
        {
            Machine = machine;
        }

        /// <summary>Confirm command: forwards to <see cref="IRentalManager.ResetMachine"/> and closes the dialog.</summary>
        [RelayCommand]
        private async Task Confirm()
        {
            // Without a machine the command does nothing and the dialog stays open.
            if (Machine == null) return;

            try
            {
                // Set inside the try so every exit path clears it.
                IsBusy = true;

                var request = new ResetMachineRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build(),
                    MachineId = Machine.Id
                };

                // If ResetMachine throws, the exception leaves Confirm with the dialog still open,
                // and finally still clears IsBusy.
                var tmp = await Task.Run(() => _rentalManager.ResetMachine(request));
                var result = ExtractApiJson(tmp);
                // An unreachable server closes the dialog with false instead of leaving it open.
                if (result == null) { Notify(_loc["Machine.Common.ServerUnreachable"], Messaging.NotificationLevel.Error); Close(new ResetMachineDialogResult(false)); return; }
                // Success only on an exact, case-sensitive "SUCCESS" message. A null response or
                // any other message counts as failure.
                var success = (JsonConvert.DeserializeObject<ResetMachineResponse>(result))?.Message == "SUCCESS";
                Notify(success ? string.Format(_loc["Machine.Common.ResettingFormat"], Machine.Name) : _loc["Machine.Reset.Failed"],
                    success ? Messaging.NotificationLevel.Success : Messaging.NotificationLevel.Error);
                Close(new ResetMachineDialogResult(success));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>Cancel command: closes the dialog.</summary>
        [RelayCommand]
        private void Cancel()
        {
            // Null, not false, so callers can tell a cancel from a failed reset.
            Close(null);
        }
    }

}
