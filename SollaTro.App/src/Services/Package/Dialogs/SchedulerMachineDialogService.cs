/*
 * Binds the scheduler dialog to the generic dialog service base by passing
 * SchedulerMachineDialogViewModel and the SchedulerMachineDialog view as its type arguments.
 */
using System;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.App.Views.Main.Machine.Dialogs;

namespace SollaTro.App.Services.Package.Dialogs;

public class SchedulerMachineDialogService : DialogServiceBase<SchedulerMachineDialogViewModel, SchedulerMachineDialog>
{
    /// <summary>
    /// Adds no work; the provider and localization service go to the base.
    /// </summary>
    public SchedulerMachineDialogService(IServiceProvider provider, ILocalizationService loc) : base(provider, loc)
    {

    }
}
