/*
 * Holds the machine shown in the reset dialog and closes the dialog on either cancel or confirm.
 * Cancel starts the hide and returns at once, while confirm awaits it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Dto.Content.Control;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Dto.Content.Packages;
using SollaTro.App.Services;
using SollaTro.App.ViewModels.Dialogs;
using SollaTro.Core.Dto.Content.Packages.Pagination;
using SollaTro.App.ViewModels.Main.Content.Packages;
using System.Threading.Tasks;
using SollaTro.Core.Dto.Content.Common;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public partial class ResetMachineDialogViewModel : DialogViewModelBase
{
    /// <summary>
    /// Starts as a fresh MachineDto, so bindings never see null before a caller assigns a machine.
    /// </summary>
    [ObservableProperty]
    private MachineDto machine = new();

    /// <summary>
    /// Generates CancelCommand, which is always enabled.
    /// </summary>
    [RelayCommand]
    private void Cancel() {
        // Discarding the task means hide failures are not observed here.
        _ = Controller.HideAsync();
    }

    /// <summary>
    /// As an async command, ConfirmCommand stays disabled while a run is in flight and whenever
    /// CanConfirm denies it.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task Confirm() {
        // Awaited, so the command counts as running until the dialog has finished hiding.
        await Controller.HideAsync();
    }
}
