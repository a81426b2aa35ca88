/*
 * Switches a machine's software licence to the opposite of its current state. Initialize must be
 * called first, since the command does nothing while Machine is null. The command sends the
 * flipped flag to the rental manager on a worker task and counts only a "SUCCESS" message as
 * accepted. On success it sends MachineListChangedMessage so the machine list reloads, then closes
 * with true. On failure it shows an error and the dialog stays open.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// The machine menu's software licence dialog: switches the machine's licence on or off
/// (rental/license); true when the server accepted the change.
/// </summary>
public sealed partial class SoftwareLicenseDialogViewModel(IRentalManager rentalManager, ISessionService session,
    ILocalizationService loc) : DialogViewModelBase<bool>
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MachineDetail))]
    private MachineDto? _machine;

    /// <summary>The machine card, as the other machine dialogs show it.</summary>
    public MachineDetailViewModel? MachineDetail => Machine is null ? null : new MachineDetailViewModel(Machine);

    public void Initialize(MachineDto machine) => Machine = machine;

    [RelayCommand]
    private async Task ToggleSoftwareLicense()
    {
        // Captures Machine in a local, so the rest of the command works on one reference.
        if (Machine is not { } machine) return;
        IsBusy = true;
        try
        {
            // The request always asks for the opposite of the current flag. For example,
            // SoftwareLicenseEnabled true gives Enabled false, and on success the
            // "Machine.License.Disabled" text.
            var enable = !machine.SoftwareLicenseEnabled;
            var request = new TurnOnOffLicenseRequest
            {
                AccessToken = session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                MachineId = (int)machine.Id,
                SoftwareLicenseId = (TurnOnOffLicSelected)machine.SoftwareLicenseId,
                Enabled = enable,
            };
            // Task.Run keeps the manager call off the UI thread while it runs.
            var json = ExtractApiJson(await Task.Run(() => rentalManager.TurnOnOffLicense(request)));
            var success = TryDeserialize<BaseResponse>(json)?.Message == "SUCCESS";
            // There are three outcomes: a success text that follows the direction,
            // "ServerUnreachable" when ExtractApiJson gave null, and "Failed" for any other reply.
            Notify(success ? loc[enable ? "Machine.License.Enabled" : "Machine.License.Disabled"]
                    : json is null ? loc["Machine.Common.ServerUnreachable"] : loc["Machine.License.Failed"],
                success ? NotificationLevel.Success : NotificationLevel.Error);
            if (!success) return;
            WeakReferenceMessenger.Default.Send(new MachineListChangedMessage());
            Close(true);
        }
        finally
        {
            // In finally, so the busy state clears even if the call or parsing throws.
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void Close() => Close(false);
}
