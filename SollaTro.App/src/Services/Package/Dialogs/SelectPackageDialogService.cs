/*
 * Pairs SelectPackageDialogViewModel with the SelectPackageDialog view through the generic dialog
 * service base, with no behaviour added.
 */
using System;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.App.Views.Main.Machine.Dialogs;

namespace SollaTro.App.Services.Package.Dialogs;

public class SelectPackageDialogService : DialogServiceBase<SelectPackageDialogViewModel, SelectPackageDialog>
{
    /// <summary>
    /// Hands both dependencies straight to the base constructor.
    /// </summary>
    public SelectPackageDialogService(IServiceProvider provider, ILocalizationService loc) : base(provider, loc)
    {

    }
}
