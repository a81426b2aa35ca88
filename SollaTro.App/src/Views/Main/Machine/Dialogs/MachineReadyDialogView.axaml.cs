/*
 * Avalonia user control whose constructor only loads its paired XAML markup.
 */
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class MachineReadyDialogView : UserControl
{
    public MachineReadyDialogView()
    {
        InitializeComponent();
    }
}
