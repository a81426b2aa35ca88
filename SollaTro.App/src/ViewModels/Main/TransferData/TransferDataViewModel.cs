using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Network;
using SollaTro.App.Services.Sync;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main.TransferData.Dialogs;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;
using SollaTro.Core.Dto.Content.Status;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Helper.Unit;
using SollaTro.Core.Sync.Enum;
using SollaTro.Sync.Interface;

namespace SollaTro.App.ViewModels.Main.TransferData;

/// <summary>
/// The Transfer data page: the INPUT and OUTPUT drives in a folder tree, the explorer of the open
/// folder with its breadcrumb, the tool bar (upload, download, delete, new folder), the task pane
/// and the status bar. Every listing and change goes through the session's sync engine.
/// </summary>
public sealed partial class TransferDataViewModel : ViewModelBase, ITabLifecycle
{
    private readonly ISyncEngineProvider _engines;
    private readonly ITransferTypeService _transferType;
    internal readonly IServiceProvider Services;

    public TasksViewModel Tasks { get; }
    public ExplorerViewModel Explorer { get; }
    public BreadcrumbViewModel Breadcrumb { get; }
    public TreeFolderViewModel FolderTree { get; }
    public TransferWithImageContainerViewModel TransferWithImage { get; }

    /// <summary>Aggregate progress and speeds of the running transfers (status bar).</summary>
    public TrafficStatusDto TransferProgress { get; } = new();

    /// <summary>Wi-Fi, Ethernet or offline (status bar); it also gates the transfers.</summary>
    public NetworkStatusService NetworkStatus { get; }

    [ObservableProperty] private bool _isTasksOpen;
    [ObservableProperty] private string? _selectionInfo;

    public TransferDataViewModel(TasksViewModel tasks, ISyncEngineProvider engines, ITransferTypeService transferType,
        TransferWithImageContainerViewModel transferWithImage, NetworkStatusService networkStatus, IServiceProvider services)
    {
        NetworkStatus = networkStatus;
        networkStatus.Start();
        _engines = engines;
        _transferType = transferType;
        Services = services;
        Tasks = tasks;
        TransferWithImage = transferWithImage;
        Explorer = new ExplorerViewModel(this);
        Breadcrumb = new BreadcrumbViewModel(this);
        TransferWithImage.UseSource(Explorer, Breadcrumb);
        FolderTree = new TreeFolderViewModel(this);
        Tasks.Changed += UpdateProgress;
        // A finished upload into the open folder shows its rows.
        Tasks.Finished += task =>
        {
            if (task.TypeTask == Core.Enums.Tasks.TypeTaskEnum.UPLOAD && Explorer.Drive == DriveEnum.Input && task.TargetPathRaw == Explorer.CurrentPath)
                _ = NavigateAsync(DriveEnum.Input, Explorer.CurrentPath, record: false);
        };
    }

    /// <summary>Each visit lists the open folder (INPUT's root at first) of the signed-in account's engine.</summary>
    public void OnTabActivated() => _ = NavigateAsync(Explorer.Drive, Explorer.CurrentPath, record: false);

    /// <summary>Drops the signed-out account's listing, path, breadcrumb, tree and usage: the next visit lists INPUT's root.</summary>
    public void ClearForSignOut()
    {
        Explorer.Show(DriveEnum.Input, "/", new());
        Breadcrumb.Clear();
        FolderTree.Clear();
    }

    internal EnumTranferServerType ServerType => _transferType.Effective;

    internal IDialogService Dialogs => Services.GetRequiredService<IDialogService>();

    /// <summary>The engine once its first initialization is done.</summary>
    internal async Task<ITalbemexSyncAppProvider> EngineAsync()
    {
        await _engines.EnsureInitializedAsync();
        return _engines.GetOrCreate();
    }

    /// <summary>Lists a folder of a drive into the explorer, the breadcrumb and the tree.</summary>
    public async Task NavigateAsync(DriveEnum drive, string path, bool record = true, bool refresh = false)
    {
        IsBusy = true;
        try
        {
            var engine = await EngineAsync();
            var list = await engine.GetListObjects(path, EnumTypeObject.ALL, drive == DriveEnum.Input, refresh);
            var items = list.Select(o => CloudItemDto.Map(o, drive, ServerType)).ToList();
            Explorer.Show(drive, path, items);
            Breadcrumb.Show(drive, path, record);
            FolderTree.Show(drive, path, items.Where(i => i.TypeItem == TypeItemEnum.FOLDER));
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

    /// <summary>Lists the open folder again from the server.</summary>
    public Task RefreshAsync() => NavigateAsync(Explorer.Drive, Explorer.CurrentPath, false, true);

    internal void OnSelectionChanged()
    {
        var selected = Explorer.SelectedItems.OfType<CloudItemDto>().ToList();
        SelectionInfo = selected.Count == 0 ? null
            : $"{selected.Count} selected, {ConvertByteToHumanReadable.Convert(selected.Sum(i => i.Size))}";
    }

    private void UpdateProgress()
    {
        var running = Tasks.Tasks.Where(t => t.Status is Core.Enums.Tasks.StatusTaskEnum.RUNNING).ToList();
        TransferProgress.Size = running.Sum(t => t.Size);
        TransferProgress.Transferred = running.Sum(t => t.Transferred);
        TransferProgress.Percent = TransferProgress.Size == 0 ? 0 : Math.Min(100, TransferProgress.Transferred * 100d / TransferProgress.Size);
        TransferProgress.SpeedUpload = running.Where(t => t.TypeTask == Core.Enums.Tasks.TypeTaskEnum.UPLOAD).Sum(t => t.Speed);
        TransferProgress.SpeedDownload = running.Where(t => t.TypeTask == Core.Enums.Tasks.TypeTaskEnum.DOWNLOAD).Sum(t => t.Speed);
    }

    [RelayCommand]
    private void ToggleTasks() => IsTasksOpen = !IsTasksOpen;

    /// <summary>Picks local files or a folder and queues their upload into the open INPUT folder.</summary>
    [RelayCommand]
    private async Task Upload()
    {
        var picked = await Dialogs.ShowAsync(Services.GetRequiredService<UploadDialogViewModel>());
        if (picked?.LocalPaths is { Count: > 0 } paths)
            await UploadAsync(paths);
    }

    internal async Task UploadAsync(IReadOnlyList<string> paths)
    {
        if (!Explorer.CanUpload) return;
        IsTasksOpen = true;
        await Tasks.UploadAsync(paths, Explorer.CurrentPath);
    }

    internal async Task<bool> ConfirmAsync(string title, string message)
    {
        var confirm = Services.GetRequiredService<ConfirmDialogViewModel>();
        confirm.Initialize(title, message);
        return await Dialogs.ShowAsync(confirm);
    }
}
