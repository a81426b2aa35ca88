/*
 * Code-behind for the renew machine dialog; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class RenewMachineDialogView : UserControl
{
    public RenewMachineDialogView()
    {
        InitializeComponent();
    }
}
