/*
 * Code-behind for the report-issue dialog view that loads its XAML when the view is constructed.
 */
using Avalonia;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public sealed partial class ReportIssueDialog : BaseDialog
{
    public ReportIssueDialog()
    {
        // Loads the markup before anything else touches the view.
        this.InitializeComponent();
    }

    /// <summary>
    /// Populates this control from its .axaml markup.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
