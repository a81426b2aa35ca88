using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Sync;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.Dialogs;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Enums.Explorer;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;

/// <summary>
/// The mounted image's folders (image-mount API): open a folder, back, forward, up, the breadcrumb, sort,
/// refresh; the Windows account's known folders as quick access; the rows' menu (the image items' Delete and Rename).
/// </summary>
public sealed partial class MachineExplorerViewModel(IImageMountProvider mounts, IDialogService dialogs, IServiceProvider services, ILocalizationService loc)
    : ViewModelBase
{
    private readonly Stack<string> _back = new();
    private readonly Stack<string> _forward = new();
    /// <summary>The image's Windows account (the machine's remote user), whose profile holds the quick-access folders.</summary>
    private string _user = string.Empty;

    [ObservableProperty] private string _currentPath = "/";
    [ObservableProperty] private bool _isQuickAccessVisible;
    [ObservableProperty] private ExplorerSortColumn _sortColumn = ExplorerSortColumn.Name;
    [ObservableProperty] private bool _sortAscending = true;

    public ObservableCollection<FileNodeViewModel> Items { get; } = new();
    public ObservableCollection<object> SelectedItems { get; } = new();
    public ObservableCollection<BreadcrumbItemDto> Breadcrumbs { get; } = new();
    public bool IsEmpty => Items.Count == 0;
    /// <summary>An image's entries carry no sync state, so the views' status columns stay collapsed.</summary>
    public bool ShowSyncStatus => false;
    public bool HasQuickAccess => _user.Length > 0;
    public bool CanGoBack => _back.Count > 0;
    public bool CanGoForward => _forward.Count > 0;
    public bool CanGoUp => CurrentPath != "/";

    /// <summary>Shows the root of a newly mounted image, for the machine's Windows account.</summary>
    public Task OpenAsync(string? user)
    {
        _user = user ?? string.Empty;
        _back.Clear();
        _forward.Clear();
        OnPropertyChanged(nameof(HasQuickAccess));
        return LoadAsync("/");
    }

    /// <summary>Lists a folder of the mounted image, without the Windows system entries.</summary>
    public async Task LoadAsync(string path)
    {
        IsBusy = true;
        try
        {
            var entries = await mounts.ListAsync(path);
            var shown = WindowsSystemFolderFilter.RemoveHidden(entries.Select(e => new CloudItemDto { Name = e.Name, Path = e.Path }), _user)
                .Select(i => i.Path).ToHashSet();
            var marked = entries.Where(e => shown.Contains(e.Path)).Select(e => new CloudItemDto { Name = e.Name, Path = e.Path }).ToList();
            WindowsSystemFolderFilter.MarkProtectedFolders(marked, _user);
            var isProtected = marked.Where(i => i.Status == StatusItemEnum.Protected).Select(i => i.Path).ToHashSet();
            Items.Clear();
            foreach (var entry in Sorted(entries.Where(e => shown.Contains(e.Path))))
                Items.Add(new FileNodeViewModel(entry) { IsProtected = isProtected.Contains(entry.Path) });
            CurrentPath = path;
            Breadcrumbs.Clear();
            Breadcrumbs.Add(new BreadcrumbItemDto { Name = "/", Path = "/" });
            var walked = "";
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                Breadcrumbs.Add(new BreadcrumbItemDto { Name = part, Path = walked += "/" + part });
            OnPropertyChanged(nameof(IsEmpty));
            OnPropertyChanged(nameof(CanGoBack));
            OnPropertyChanged(nameof(CanGoForward));
            OnPropertyChanged(nameof(CanGoUp));
        }
        catch (Exception ex)
        {
            Notify(ex.Message, NotificationLevel.Error);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>Folders first, then by the sort column.</summary>
    private IEnumerable<MountedImageFile> Sorted(IEnumerable<MountedImageFile> entries)
    {
        var folders = entries.OrderByDescending(e => e.IsDirectory);
        Func<MountedImageFile, object?> key = SortColumn switch
        {
            ExplorerSortColumn.Type => e => e.IsDirectory,
            ExplorerSortColumn.Date => e => e.ModifiedUtc,
            ExplorerSortColumn.Size => e => e.Size,
            _ => e => e.Name,
        };
        return SortAscending ? folders.ThenBy(key).ThenBy(e => e.Name) : folders.ThenByDescending(key).ThenBy(e => e.Name);
    }

    /// <summary>Opens a folder, remembering the one left for Back.</summary>
    private Task NavigateAsync(string path)
    {
        if (path == CurrentPath) return LoadAsync(path);
        _back.Push(CurrentPath);
        _forward.Clear();
        return LoadAsync(path);
    }

    [RelayCommand]
    private Task OpenNode(FileNodeViewModel node) => node.IsDirectory ? NavigateAsync(node.Path) : Task.CompletedTask;

    [RelayCommand]
    private Task NavigateToFolder(BreadcrumbItemDto item) => NavigateAsync(item.Path);

    [RelayCommand]
    private Task Refresh() => LoadAsync(CurrentPath);

    [RelayCommand]
    private Task GoBack()
    {
        if (_back.Count == 0) return Task.CompletedTask;
        _forward.Push(CurrentPath);
        return LoadAsync(_back.Pop());
    }

    [RelayCommand]
    private Task GoForward()
    {
        if (_forward.Count == 0) return Task.CompletedTask;
        _back.Push(CurrentPath);
        return LoadAsync(_forward.Pop());
    }

    [RelayCommand]
    private Task GoUp() => CanGoUp ? NavigateAsync(CurrentPath.LastIndexOf('/') <= 0 ? "/" : CurrentPath[..CurrentPath.LastIndexOf('/')]) : Task.CompletedTask;

    /// <summary>The same column again reverses the order; another column sorts ascending.</summary>
    [RelayCommand]
    private void Sort(ExplorerSortColumn column)
    {
        SortAscending = column != SortColumn || !SortAscending;
        SortColumn = column;
        var rows = Items.ToList();
        var order = Sorted(rows.Select(r => r.File)).ToList();
        Items.Clear();
        foreach (var file in order)
            Items.Add(rows.First(r => r.File == file));
    }

    /// <summary>Without a folder, shows or hides the quick-access bar; with one (Desktop, Downloads, …), opens it in the account's profile.</summary>
    [RelayCommand]
    private Task OpenQuickAccess(string? folder)
    {
        if (string.IsNullOrEmpty(folder))
        {
            IsQuickAccessVisible = HasQuickAccess && !IsQuickAccessVisible;
            return Task.CompletedTask;
        }
        return NavigateAsync($"/Users/{_user}/{folder}");
    }

    /// <summary>Deletes an entry of the image, once confirmed (the row's menu).</summary>
    [RelayCommand]
    private async Task Delete(FileNodeViewModel node)
    {
        var confirm = services.GetRequiredService<ConfirmDialogViewModel>();
        confirm.Initialize(loc["TransferData.Delete"], string.Format(loc["TransferData.Explorer.DeleteConfirmFormat"], node.Name));
        if (!await dialogs.ShowAsync(confirm)) return;
        try
        {
            await mounts.DeleteAsync(node.Path);
        }
        catch (Exception ex)
        {
            Notify(ex.Message, NotificationLevel.Error);
        }
        await LoadAsync(CurrentPath);
    }

    /// <summary>Renames an entry of the image (the row's menu).</summary>
    [RelayCommand]
    private async Task Rename(FileNodeViewModel node)
    {
        var dialog = services.GetRequiredService<RenameImageItemDialogViewModel>();
        dialog.Initialize(new CloudItemDto { Name = node.Name, Path = node.Path, TypeItem = node.IsDirectory ? TypeItemEnum.FOLDER : TypeItemEnum.FILE });
        if ((await dialogs.ShowAsync(dialog))?.Renamed == true)
            await LoadAsync(CurrentPath);
    }
}
