/*
 * Pairs ReportIssueDialogViewModel with the ReportIssueDialog view through the generic dialog
 * service base, adding no behaviour of its own.
 */
using System;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.App.Views.Main.Machine.Dialogs;

namespace SollaTro.App.Services.Package.Dialogs;

public class ReportIssueDialogService : DialogServiceBase<ReportIssueDialogViewModel, ReportIssueDialog>
{
    /// <summary>
    /// Both dependencies go unchanged to the base constructor.
    /// </summary>
    public ReportIssueDialogService(IServiceProvider provider, ILocalizationService loc) : base(provider, loc)
    {

    }
}
