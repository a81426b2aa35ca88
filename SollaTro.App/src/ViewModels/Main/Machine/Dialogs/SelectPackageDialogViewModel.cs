/*
 * Supplies localized header texts for the package-selection dialog and closes it on cancel. The
 * texts are looked up by key in the localization service on each read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Dto.Content.Common;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Dto.Content.Packages;
using SollaTro.App.Services;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Content.Packages.Pagination;
using SollaTro.App.ViewModels.Dialogs;
using SollaTro.Core.Dto.Content.Packages.Pagination;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public partial class SelectPackageDialogViewModel : BaseDialogViewModel
{
    /// <summary>
    /// Resolves "Machine.Renew.Title" from Loc; a null Loc or a null lookup result both yield an
    /// empty string.
    /// </summary>
    public string TitleText => Loc?["Machine.Renew.Title"] ?? "";
    /// <summary>
    /// Same fallback rule, using the "Machine.Renew.Info1" key.
    /// </summary>
    public string InfoText => Loc?["Machine.Renew.Info1"] ?? "";
    /// <summary>
    /// Nothing here raises change notification for these computed texts, so bindings hold the value
    /// read at binding time.
    /// </summary>
    public string Info2Text => Loc?["Machine.Renew.Info2"] ?? "";

    /// <summary>
    /// CancelCommand has no CanExecute gate.
    /// </summary>
    [RelayCommand]
    private void Cancel() {
        // Fire-and-forget hide; the command does not wait for the dialog to close.
        _ = Controller.HideAsync();
    }
}
