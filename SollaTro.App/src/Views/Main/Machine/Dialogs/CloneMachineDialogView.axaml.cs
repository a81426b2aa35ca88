/*
 * Code-behind for the clone machine dialog; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class CloneMachineDialogView : UserControl
{
    public CloneMachineDialogView()
    {
        InitializeComponent();
    }
}
