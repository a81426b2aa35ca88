/*
 * Keeps a grid row's height in step with a true/false value read from the bound data context. Bind
 * swaps the change subscription to the new context and applies the current state; later changes to
 * the named property reapply it.
 */
using System;
using System.ComponentModel;
using Avalonia.Controls;

namespace SollaTro.App.Views.Main.TransferData;

/// <summary>
/// Shows or hides the splitter row reserved by a transfer task pane.
/// </summary>
internal sealed class TaskPaneRowController
{
    private readonly RowDefinition _row;
    private readonly double _openHeight;
    private readonly string _propertyName;
    private readonly Func<object, bool> _readIsOpen;
    private INotifyPropertyChanged? _observed;

    public TaskPaneRowController(RowDefinition row, double openHeight, string propertyName, Func<object, bool> readIsOpen)
    {
        _row = row;
        _openHeight = openHeight;
        _propertyName = propertyName;
        _readIsOpen = readIsOpen;
    }

    public void Bind(object? dataContext)
    {
        // Unhooking the previous context first stops it from resizing the row after a rebind.
        if (_observed is not null)
            _observed.PropertyChanged -= OnSourcePropertyChanged;

        // A context without change notifications leaves _observed null, so the row collapses to
        // zero.
        _observed = dataContext as INotifyPropertyChanged;
        if (_observed is not null)
            _observed.PropertyChanged += OnSourcePropertyChanged;

        Apply();
    }

    private void OnSourcePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == _propertyName)
            Apply();
    }

    private void Apply()
    {
        var isOpen = _observed is not null && _readIsOpen(_observed);
        // Closed means zero height, for example 0 instead of the open height.
        _row.Height = new GridLength(isOpen ? _openHeight : 0);
    }
}
