/*
 * Code-behind for a user control whose visual content comes entirely from XAML loaded when it is
 * constructed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class ShutdownMachineDialogView : UserControl
{
    public ShutdownMachineDialogView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the XAML that belongs to this class into this instance.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
