/*
 * Registers the renew-machine dialog with the shared dialog service base by pairing
 * RenewMachineDialogViewModel with the RenewMachineDialog view as its generic arguments.
 */
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.App.Views.Main.Machine.Dialogs;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace SollaTro.App.Services.Package.Dialogs;

public class RenewMachineDialogService : DialogServiceBase<RenewMachineDialogViewModel, RenewMachineDialog>
{
    /// <summary>
    /// Adds no logic of its own and passes the service provider and localization service straight
    /// to the base constructor.
    /// </summary>
    public RenewMachineDialogService(IServiceProvider provider, ILocalizationService loc) : base(provider, loc)
    {

    }
}
