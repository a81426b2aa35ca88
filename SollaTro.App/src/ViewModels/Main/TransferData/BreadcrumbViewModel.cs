/*
 * Tracks the drive and path that the owning TransferDataViewModel shows, turns the path into
 * clickable crumbs and keeps back and forward stacks of earlier locations. The owner calls Show
 * with each location. Every command here acts through the owner's NavigateAsync or RefreshAsync.
 * Back and forward pass record: false, while up and crumb clicks use NavigateAsync's default.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Enums.Explorer;

namespace SollaTro.App.ViewModels.Main.TransferData;

/// <summary>
/// The path bar: the drive and folders of the open location, back/forward history, up and
/// refresh.
/// </summary>
public sealed partial class BreadcrumbViewModel : ViewModelBase
{
    private readonly TransferDataViewModel _owner;
    /// <summary>
    /// _back and _forward hold (drive, path) pairs, with the most recent location on top.
    /// </summary>
    private readonly Stack<(DriveEnum Drive, string Path)> _back = new();
    private readonly Stack<(DriveEnum Drive, string Path)> _forward = new();
    /// <summary>
    /// Null until the first Show; the navigation commands do nothing while it is null.
    /// </summary>
    private (DriveEnum Drive, string Path)? _current;

    public ObservableCollection<BreadcrumbItemDto> Breadcrumbs { get; } = new();

    [ObservableProperty] private bool _canGoBack;
    [ObservableProperty] private bool _canGoForward;
    [ObservableProperty] private bool _canGoUp;
    [ObservableProperty] private string? _searchText;

    /// <summary>Search serves the software drive only, which this page does not list.</summary>
    public bool IsSearchVisible => false;

    public BreadcrumbViewModel(TransferDataViewModel owner) => _owner = owner;

    internal void Show(DriveEnum drive, string path, bool record)
    {
        // Only a recorded move to a different location pushes the old one and drops the forward
        // history. Showing the same place again, or showing with record false, leaves both stacks
        // alone.
        if (record && _current is { } previous && previous != (drive, path))
        {
            _back.Push(previous);
            _forward.Clear();
        }
        _current = (drive, path);
        Breadcrumbs.Clear();
        // The first crumb names the drive (the drive icon converter reads it).
        Breadcrumbs.Add(new BreadcrumbItemDto { Name = drive == DriveEnum.Output ? "OUTPUT" : "INPUT", Path = "/" });
        // Each crumb carries the path up to its own part: "/jobs/batch/run" gives INPUT at "/",
        // then jobs "/jobs", batch "/jobs/batch" and run "/jobs/batch/run".
        var walked = "";
        foreach (var part in path.Split('/', System.StringSplitOptions.RemoveEmptyEntries))
        {
            walked += "/" + part;
            Breadcrumbs.Add(new BreadcrumbItemDto { Name = part, Path = walked });
        }
        CanGoBack = _back.Count > 0;
        CanGoForward = _forward.Count > 0;
        // Up is turned off only at the root, written as "/".
        CanGoUp = path != "/";
    }

    /// <summary>Back to INPUT's root, with no history.</summary>
    internal void Clear()
    {
        _back.Clear();
        _forward.Clear();
        // record is false and the stacks were just emptied, so no back entry is made.
        Show(DriveEnum.Input, "/", false);
    }

    [RelayCommand]
    private Task GoBack() => Step(_back, _forward);

    [RelayCommand]
    private Task GoForward() => Step(_forward, _back);

    private Task Step(Stack<(DriveEnum, string)> from, Stack<(DriveEnum, string)> to)
    {
        // Nothing happens when the source stack is empty or before the first Show.
        if (from.Count == 0 || _current is not { } current) return Task.CompletedTask;
        var (drive, path) = from.Pop();
        // The current location goes onto the opposite stack before navigating, so going back and
        // then forward returns to the starting point.
        to.Push(current);
        return _owner.NavigateAsync(drive, path, record: false);
    }

    [RelayCommand]
    private Task GoUp()
    {
        if (_current is not { } current || current.Path == "/") return Task.CompletedTask;
        var cut = current.Path.LastIndexOf('/');
        // The last segment is cut off: "/jobs/batch" cuts at index 5, giving "/jobs", and "/jobs"
        // cuts at 0, giving the root "/".
        return _owner.NavigateAsync(current.Drive, cut <= 0 ? "/" : current.Path[..cut]);
    }

    /// <summary>
    /// A crumb keeps the current drive and jumps straight to its stored path.
    /// </summary>
    [RelayCommand]
    private Task Navigate(BreadcrumbItemDto? item)
        => item is null || _current is not { } current ? Task.CompletedTask : _owner.NavigateAsync(current.Drive, item.Path);

    [RelayCommand]
    private Task Refresh() => _owner.RefreshAsync();
}
