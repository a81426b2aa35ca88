/*
 * A ContentDialog subclass; InitializeComponent in its constructor builds everything from the
 * paired markup.
 */
using Avalonia.Animation;
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class ConnectMachineDialog: ContentDialog
{
    public ConnectMachineDialog()
    {
        InitializeComponent();
    }
}
