/*
 * Asks how many copies of one machine to make, sends them to IRentalManager.CloneMachine and
 * reports the outcome as a notification. Initialize must run first: it sets Machine and its detail
 * view and resets the count to 1, and Confirm does nothing without a machine. On success the code
 * broadcasts MachineListChangedMessage so machine lists can reload, then closes with true. Any
 * other result leaves the dialog open.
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
using SollaTro.Core.Enums.Machine;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// The machine menu's clone dialog: how many copies of the (off) machine to make; confirming sends
/// rental/clone. True when the server accepted the copies.
/// </summary>
public sealed partial class CloneMachineDialogViewModel(IRentalManager rentalManager, ISessionService session,
    ILocalizationService loc) : DialogViewModelBase<bool>
{
    [ObservableProperty] private MachineDto? _machine;
    [ObservableProperty] private MachineDetailViewModel? _machineDetail;
    [ObservableProperty] private int _numberOfCopy = 1;

    public void Initialize(MachineDto machine)
    {
        Machine = machine;
        MachineDetail = new MachineDetailViewModel(machine);
        NumberOfCopy = 1;
    }

    [RelayCommand]
    private async Task Confirm()
    {
        // IsBusy stops a second click from sending another clone request while one is still
        // pending.
        if (Machine is not { } machine || IsBusy) return;
        IsBusy = true;
        try
        {
            // NumberOfCopy is clamped to at least one, so 0 or a negative count sends 1.
            var request = new CloneMachineRequest
            {
                AccessToken = session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                MachineId = machine.Id,
                NumberOfCopy = Math.Max(1, NumberOfCopy),
            };
            var json = ExtractApiJson(await Task.Run(() => rentalManager.CloneMachine(request)));
            // A reply that cannot be read gives error code 0, which is then cast to
            // CloneImageResult like any other code.
            var result = (CloneImageResult)(TryDeserialize<CloneMachineResponse>(json)?.ErrorCode ?? 0);
            // Codes without their own message are split two ways: a null json means the server was
            // not reached, anything else is shown as a failed clone.
            Notify(result switch
            {
                CloneImageResult.SUCCESS => string.Format(loc["Machine.Clone.SuccessFormat"], machine.Name),
                CloneImageResult.BALANCE_NOT_ENOUGH => loc["Machine.Common.RentalBalanceNotEnough"],
                CloneImageResult.NO_DEPOSIT => loc["Machine.Clone.NoDeposit"],
                CloneImageResult.LIMITED_IMAGE => loc["Machine.Clone.LimitedImage"],
                _ => json is null ? loc["Machine.Common.ServerUnreachable"] : loc["Machine.Clone.Failed"],
            }, result == CloneImageResult.SUCCESS ? NotificationLevel.Success : NotificationLevel.Error);
            if (result != CloneImageResult.SUCCESS) return;
            WeakReferenceMessenger.Default.Send(new MachineListChangedMessage());
            Close(true);
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void Close() => Close(false);
}
