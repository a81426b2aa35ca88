/*
 * When the DataContext changes, the collection handler moves from the old PagingViewModel's
 * PageItems to the new one. Each change to that list then queues a re-layout and redraw of the
 * paging row on the UI thread.
 */
using System.Collections.Specialized;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Threading;
using SollaTro.App.ViewModels.Common;

namespace SollaTro.App.Views.Common;

public partial class PagingView : UserControl
{
    /// <summary>
    /// Holds the view model whose PageItems has the handler attached, so it can be detached later;
    /// null when the DataContext is not a PagingViewModel.
    /// </summary>
    private PagingViewModel? _subscribedViewModel;

    public PagingView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, System.EventArgs e)
    {
        if (_subscribedViewModel != null)
        {
            _subscribedViewModel.PageItems.CollectionChanged -= OnPageItemsCollectionChanged;
        }
        _subscribedViewModel = DataContext as PagingViewModel;
        if (_subscribedViewModel != null)
        {
            _subscribedViewModel.PageItems.CollectionChanged += OnPageItemsCollectionChanged;
        }
    }

    private void OnPageItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Posting defers the work to the UI thread, so changes raised on another thread are still
        // handled.
        Dispatcher.UIThread.Post(() =>
        {
            var row = this.FindControl<StackPanel>("PagingRow");
            if (row != null)
            {
                row.InvalidateMeasure();
                row.InvalidateArrange();
            }
            InvalidateVisual();
        }, DispatcherPriority.Render);
    }
}
