/*
 * A ContentDialog subclass whose constructor only loads its paired XAML markup, adding no logic.
 */
using Avalonia.Animation;
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class BootMachineDialog : ContentDialog
{
    public BootMachineDialog()
    {
        InitializeComponent();
    }
}
