using SollaTro.Core.Enums.Rental;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// A selectable issue category: the localization key of its label and the
/// issue type it reports.
/// </summary>
public sealed record ReportIssueOption(string NameKey, IssuesType IssuesType);

/// <summary>
/// Outcome handed back to the host once the report dialog closes.
/// </summary>
public sealed record ReportIssueDialogResult(bool Submitted);
