using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Sync;
using SollaTro.Core.Dto.Content;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;

/// <summary>The mounted image's folders (image-mount API): open a folder, go back through the breadcrumb, refresh.</summary>
public sealed partial class MachineExplorerViewModel(IImageMountProvider mounts) : ViewModelBase
{
    [ObservableProperty] private string _currentPath = "/";

    public ObservableCollection<FileNodeViewModel> Items { get; } = new();
    public ObservableCollection<object> SelectedItems { get; } = new();
    public ObservableCollection<BreadcrumbItemDto> Breadcrumbs { get; } = new();
    public bool IsEmpty => Items.Count == 0;
    /// <summary>An image's entries carry no sync state, so the views' status columns stay collapsed.</summary>
    public bool ShowSyncStatus => false;

    /// <summary>Lists a folder of the mounted image.</summary>
    public async Task LoadAsync(string path)
    {
        IsBusy = true;
        try
        {
            var entries = await mounts.ListAsync(path);
            Items.Clear();
            foreach (var entry in entries.OrderByDescending(e => e.IsDirectory).ThenBy(e => e.Name))
                Items.Add(new FileNodeViewModel(entry));
            CurrentPath = path;
            Breadcrumbs.Clear();
            Breadcrumbs.Add(new BreadcrumbItemDto { Name = "/", Path = "/" });
            var walked = "";
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                Breadcrumbs.Add(new BreadcrumbItemDto { Name = part, Path = walked += "/" + part });
            OnPropertyChanged(nameof(IsEmpty));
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

    [RelayCommand]
    private Task OpenNode(FileNodeViewModel node) => node.IsDirectory ? LoadAsync(node.Path) : Task.CompletedTask;

    [RelayCommand]
    private Task NavigateToFolder(BreadcrumbItemDto item) => LoadAsync(item.Path);

    [RelayCommand]
    private Task Refresh() => LoadAsync(CurrentPath);
}
