/*
 * Backs a dialog user control whose constructor builds its interface by loading the matching XAML
 * markup.
 */
#pragma warning disable CS0246

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class ConfirmSnapshotActionDialogView : UserControl
{
    public ConfirmSnapshotActionDialogView()
    {
        // Child controls exist only after this load.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
