/*
 * Holds the scheduler dialog's state: the target machine, an on/off flag, and a start date and
 * time as separate bindable values. Cancel and confirm both close the dialog through its
 * controller, and only confirm awaits the close.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Dto.Content.Control;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.App.Services;
using SollaTro.App.ViewModels.Dialogs;
using SollaTro.Core.Dto.Tasks;
using System;
using System.Data.Common;
using System.Threading.Tasks;
using SollaTro.Core.Dto.Content.Common;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public partial class SchedulerMachineDialogViewModel : DialogViewModelBase
{
    /// <summary>
    /// A new MachineDto by default, so Machine is never null before assignment.
    /// </summary>
    [ObservableProperty]
    private MachineDto machine = new();

    /// <summary>
    /// Starts false until the user or a caller sets it.
    /// </summary>
    [ObservableProperty]
    private bool isEnabled;

    /// <summary>
    /// Holds only the date part chosen in the view; until set it is DateTimeOffset's default value.
    /// </summary>
    [ObservableProperty]
    private DateTimeOffset startDate;

    /// <summary>
    /// Time of day kept apart from StartDate; it starts at TimeSpan.Zero.
    /// </summary>
    [ObservableProperty]
    private TimeSpan startTime;

    /// <summary>
    /// Always-enabled command that closes the dialog.
    /// </summary>
    [RelayCommand]
    private void Cancel() {
        // The discarded task lets cancel return without waiting for the hide.
        _ = Controller.HideAsync();
    }

    /// <summary>
    /// ConfirmCommand follows CanConfirm and stays disabled while a previous confirm is still
    /// awaiting.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task Confirm() {
        // Awaited so a repeated click cannot overlap the closing hide.
        await Controller.HideAsync();
    }
}
