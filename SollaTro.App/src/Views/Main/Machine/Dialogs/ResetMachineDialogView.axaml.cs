/*
 * Code-behind for the reset machine dialog; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class ResetMachineDialogView : UserControl
{
    public ResetMachineDialogView()
    {
        InitializeComponent();
    }
}
