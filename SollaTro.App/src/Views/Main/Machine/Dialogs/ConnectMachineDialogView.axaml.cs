/*
 * Creates an Avalonia user control whose content comes entirely from its XAML, loaded during
 * construction.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class ConnectMachineDialogView : UserControl
{
    public ConnectMachineDialogView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Fills this instance with the controls declared in its XAML.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
