/*
 * Code-behind for the report issue dialog; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class ReportIssueDialogView : UserControl
{
    public ReportIssueDialogView()
    {
        InitializeComponent();
    }
}
