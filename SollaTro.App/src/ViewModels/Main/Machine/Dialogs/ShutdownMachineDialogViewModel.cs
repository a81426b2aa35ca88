/*
 * Confirms and then sends a normal shutdown for one machine through
 * IRentalManager.ShutdownMachine. Initialize sets the machine and its detail view before Confirm
 * can act. Confirm builds the request and shows a success or failure notification. It broadcasts
 * MachineListChangedMessage only on success, and closes either way, with ShutDown holding the
 * outcome.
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

/// <summary>ShutDown false tells the caller the machine was left as it was.</summary>
public sealed record ShutdownMachineDialogResult(bool ShutDown);

/// <summary>"Shut this machine down?" confirmation; confirming sends rental/shutdown (normal shutdown).</summary>
public sealed partial class ShutdownMachineDialogViewModel : DialogViewModelBase<ShutdownMachineDialogResult>
{
    private readonly IRentalManager _rentalManager;
    private readonly ISessionService _session;
    private readonly ILocalizationService _loc;

    [ObservableProperty] private MachineDto? _machine;
    [ObservableProperty] private MachineDetailViewModel? _machineDetail;
    [ObservableProperty] private bool _isExecuting;

    public ShutdownMachineDialogViewModel(IRentalManager rentalManager, ISessionService session, ILocalizationService loc)
    {
        _rentalManager = rentalManager;
        _session = session;
        _loc = loc;
    }

    public void Initialize(MachineDto machine)
    {
        Machine = machine;
        MachineDetail = new MachineDetailViewModel(machine);
    }

    [RelayCommand]
    private async Task Confirm()
    {
        // With no machine the command does nothing; IsExecuting blocks a second shutdown request
        // while one is running.
        if (Machine is null || IsExecuting) return;
        IsExecuting = true;
        try
        {
            var request = new ShutdownMachineRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                MachineId = Machine.Id,
                ShutdownType = ShutdownType.NORMAL,
            };
            var json = ExtractApiJson(await Task.Run(() => _rentalManager.ShutdownMachine(request)));
            var response = TryDeserialize<ShutdownMachineResponse>(json);
            // Only a Success result counts; a missing or unreadable reply is treated as a failure.
            var success = response?.Result == Core.Common.ExecutionResult.Status.Success;
            Notify(success
                    ? string.Format(_loc["Machine.Shutdown.DoneFormat"], Machine.Name)
                    : _loc["Machine.Shutdown.Failed"],
                success ? NotificationLevel.Success : NotificationLevel.Error);
            if (success)
                WeakReferenceMessenger.Default.Send(new MachineListChangedMessage());
            // Failure also closes the dialog, with ShutDown false.
            Close(new ShutdownMachineDialogResult(success));
        }
        finally
        {
            IsExecuting = false;
        }
    }

    /// <summary>
    /// The close button returns a null result instead of ShutDown false, so cancelling is told
    /// apart from a failed attempt.
    /// </summary>
    [RelayCommand]
    private void Close() => Close(null!);
}
