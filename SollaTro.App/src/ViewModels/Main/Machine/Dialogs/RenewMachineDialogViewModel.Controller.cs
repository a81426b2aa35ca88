/*
 * Gives the renew-machine dialog a confirm action that closes the dialog through its controller,
 * gated by CanConfirm.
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

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public partial class RenewMachineDialogViewModel : BaseDialogViewModel
{
    /// <summary>
    /// The toolkit generates ConfirmCommand as an async command, enabled only while CanConfirm
    /// allows it and, by default, disabled while a run is still in progress.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task Confirm() {
        // Awaiting keeps the command busy until hiding finishes, so a second click cannot start
        // another hide.
        await Controller.HideAsync();
    }
}
