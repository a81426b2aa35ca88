/*
 * Code-behind for the deactivate machine dialog; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class DeactivateMachineDialogView : UserControl
{
    public DeactivateMachineDialogView()
    {
        InitializeComponent();
    }
}
