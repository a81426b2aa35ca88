/*
 * Code-behind that loads the dialog's XAML and lets a button inside a snapshot item open that
 * item's context menu.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using System.Linq;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class SnapshotMachineDialogView : UserControl
{
    public SnapshotMachineDialogView() => InitializeComponent();

    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    private void ContextMenuButton_Click(object? sender, RoutedEventArgs e)
    {
        if (sender is not Control v) return;
        // Finds the nearest ancestor Border with the snapshotItem class; if there is none, or it
        // has no context menu, the click does nothing.
        var border = v.GetVisualAncestors()
            .OfType<Border>()
            .FirstOrDefault(b => b.Classes.Contains("snapshotItem"));
        border?.ContextMenu?.Open(border);
    }
}
