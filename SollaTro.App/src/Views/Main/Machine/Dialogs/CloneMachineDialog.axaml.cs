/*
 * Subclasses ContentDialog; its constructor just calls InitializeComponent to build the
 * markup-defined content.
 */
using Avalonia.Animation;
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class CloneMachineDialog : ContentDialog
{
    public CloneMachineDialog()
    {
        InitializeComponent();
    }
}
