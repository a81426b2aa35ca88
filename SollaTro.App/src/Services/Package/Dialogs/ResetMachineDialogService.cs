/*
 * Binds the reset-machine dialog to the generic dialog service base, with
 * ResetMachineDialogViewModel as the view model type and ResetMachineDialog as the view type.
 */
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.App.Views.Main.Machine.Dialogs;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace SollaTro.App.Services.Package.Dialogs;

public class ResetMachineDialogService : DialogServiceBase<ResetMachineDialogViewModel, ResetMachineDialog>
{
    /// <summary>
    /// Only forwards the provider and localization service to the base.
    /// </summary>
    public ResetMachineDialogService(IServiceProvider provider, ILocalizationService loc) : base(provider, loc)
    {

    }
}
