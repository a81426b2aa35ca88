using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform.Storage;
using SollaTro.App.ViewModels.Main.TransferData;
using SollaTro.Core.Dto.Content.TreeFolder;

namespace SollaTro.App.Views.Main.TransferData;

// UserControl around the explorer screen: sortable header, multi-select rows,
// drag-and-drop upload, Del key and the per-row sync-status icon.
// The view exposes IsCompact for the column widths and forwards drops, keyboard
// and activation to the view model.
public partial class ExplorerView : UserControl
{
    public static readonly StyledProperty<bool> IsCompactProperty =
        AvaloniaProperty.Register<ExplorerView, bool>(nameof(IsCompact));

    public bool IsCompact
    {
        get => GetValue(IsCompactProperty);
        set => SetValue(IsCompactProperty, value);
    }

    public ExplorerView()
    {
        InitializeComponent();

        // Files from outside the app can only be dropped on the explorer body; the
        // view model decides whether uploading is allowed right now.
        if (this.FindControl<Grid>("DropZone") is not { } dropZone)
            return;

        DragDrop.SetAllowDrop(dropZone, true);
        // Bubble lets drags over the list rows reach this handler on the zone.
        dropZone.AddHandler(DragDrop.DragOverEvent, OnDragOver, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        dropZone.AddHandler(DragDrop.DropEvent, OnDrop, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        if (this.FindControl<ListBox>("ExplorerList") is { } list)
            DragDrop.SetAllowDrop(list, true);
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    // Delete removes the selection; only swallowed when the view model is present.
    private void OnListKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Delete || DataContext is not ExplorerViewModel viewModel)
            return;

        e.Handled = true;
        _ = viewModel.DeleteFromKeyboardCommand.ExecuteAsync(null);
    }

    // Double-tap opens the item under the pointer.
    private void OnItemDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (sender is Control { DataContext: CloudItemDto item }
            && DataContext is ExplorerViewModel viewModel)
        {
            viewModel.OpenCommand.Execute(item);
        }
    }

    private void OnDragOver(object? sender, DragEventArgs e)
    {
        var allowed = DataContext is ExplorerViewModel { AcceptsFileDrop: true }
                      && e.DataTransfer.Contains(DataFormat.File);

        // DragEffects None rejects the drop. Marking the event handled stops outer controls from
        // overriding the effect.
        e.DragEffects = allowed ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private void OnDrop(object? sender, DragEventArgs e)
    {
        // Handled is set before the DataContext check, so a drop never bubbles past the zone, even
        // when no view model is attached.
        e.Handled = true;

        if (DataContext is not ExplorerViewModel viewModel)
            return;

        var paths = new List<string>();
        // TryGetFiles can return null when no files are offered, so the loop then runs zero times.
        // Items without a local path are skipped, which means the view model may receive an empty
        // list.
        foreach (var storageItem in e.DataTransfer.TryGetFiles() ?? [])
        {
            var path = storageItem.TryGetLocalPath();
            if (string.IsNullOrEmpty(path) == false)
                paths.Add(path);
        }

        // The task is not awaited, so its failures are not observed here.
        _ = viewModel.HandleFilesDroppedAsync(paths);
    }
}
