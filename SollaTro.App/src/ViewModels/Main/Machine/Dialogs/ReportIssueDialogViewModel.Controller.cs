/*
 * Holds the state of the report-issue dialog. It builds a fixed list of issue choices once, keeps
 * the selected choice and a validated free-text note, and closes the dialog through its controller
 * on cancel.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Dto.Content.Common.Helpers;
using SollaTro.Core.Dto.Content.Control;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.App.SignalR;
using SollaTro.App.Services;
using SollaTro.Core.Dto.Content.Packages;
using SollaTro.App.ViewModels.Dialogs;
using SollaTro.Core.Dto.Tasks;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public partial class ReportIssueDialogViewModel : DialogViewModelBase
{
	/// <summary>
	/// Built once per type from the shared catalog, projecting each entry's NameKey and IssueType
	/// into a ReportIssueOption. Every dialog instance shares this one array.
	/// </summary>
	public static IReadOnlyList<ReportIssueOption> IssueOptions { get; } = SollaTro.Core.Dto.Content.Machine.ReportIssueCatalog.Options
        .Select(o => new ReportIssueOption(o.NameKey, o.IssueType))
        .ToArray();

    /// <summary>
    /// Defaults to the first catalog option; an empty catalog would make this initializer throw
    /// IndexOutOfRangeException when the view model is constructed.
    /// </summary>
    [ObservableProperty]
    private ReportIssueOption selectedIssueOption = IssueOptions[0];
    
    /// <summary>
    /// The generated Note setter validates each new value against these attributes. An empty string
    /// fails Required, "Broken" (6 chars) fails MinLength, and "Broken fan" (10) passes it. The
    /// custom validator named ValidateNotEmptyOrWhitespace runs as well. The initial empty value
    /// bypasses the setter, so no error shows until the first edit.
    /// </summary>
    [ObservableProperty]
	[NotifyDataErrorInfo]
	[Required(ErrorMessage = "Input is required.")]
	[MinLength(10, ErrorMessage = "Must be at least 10 characters.")]
	[CustomValidation(typeof(ReportIssueDialogViewModel), nameof(ValidateNotEmptyOrWhitespace))]
	private string note = string.Empty;

    [RelayCommand]
	private void Cancel()
	{
		// The hide task is discarded rather than awaited, so cancel returns at once.
		_ = Controller.HideAsync();
	}

	/// <summary>
	/// ConfirmCommand is enabled only while CanConfirm allows it.
	/// </summary>
	[RelayCommand(CanExecute = nameof(CanConfirm))]
	private void Confirm()
	{
    }
}
