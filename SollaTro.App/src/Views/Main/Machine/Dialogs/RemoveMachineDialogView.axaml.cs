/*
 * Code-behind for the remove machine dialog; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class RemoveMachineDialogView : UserControl
{
    public RemoveMachineDialogView()
    {
        InitializeComponent();
    }
}
