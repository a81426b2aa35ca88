/*
 * Subclasses ContentDialog with no members beyond a constructor that loads its XAML-defined
 * content.
 */
using Avalonia.Animation;
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class ConfirmSnapshotActionDialog : ContentDialog
{
    public ConfirmSnapshotActionDialog()
    {
        InitializeComponent();
    }
}
