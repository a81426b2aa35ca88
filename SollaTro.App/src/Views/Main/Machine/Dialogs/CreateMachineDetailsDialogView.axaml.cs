/*
 * Code-behind for the create machine details dialog; it only loads the XAML.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class CreateMachineDetailsDialogView : UserControl
{
    public CreateMachineDetailsDialogView()
    {
        InitializeComponent();
    }
}
