/*
 * Code-behind for the package-selection dialog view that loads its XAML when the view is
 * constructed.
 */
using Avalonia;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public sealed partial class SelectPackageDialog : BaseDialog
{
    public SelectPackageDialog()
    {
        // Loads the markup first so the view is complete after construction.
        this.InitializeComponent();
    }

    /// <summary>
    /// AvaloniaXamlLoader populates this control from its .axaml file.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
