/*
 * Holds the machine for the restart dialog and closes the dialog on cancel or confirm, awaiting
 * the hide only on confirm.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Dto.Content.Common;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.App.ViewModels.Dialogs;
using System.Threading.Tasks;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public partial class RestartMachineDialogViewModel : DialogViewModelBase
{
    /// <summary>
    /// Initialized to a new MachineDto so the generated Machine property is non-null from
    /// construction.
    /// </summary>
    [ObservableProperty]
    private MachineDto machine = new();

    /// <summary>
    /// CancelCommand has no CanExecute gate.
    /// </summary>
    [RelayCommand]
    private void Cancel() {
        // Started without awaiting, so the command completes before the dialog is hidden.
        _ = Controller.HideAsync();
    }

    /// <summary>
    /// Enabled only when CanConfirm allows it and no earlier run is still executing.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task Confirm() {
        // The awaited hide keeps ConfirmCommand busy until the dialog closes.
        await Controller.HideAsync();
    }
}
