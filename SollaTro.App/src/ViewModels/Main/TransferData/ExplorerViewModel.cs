/*
 * Holds the listing of one folder that the owning TransferDataViewModel passes to Show, keeps it
 * sorted with folders first, and tracks the selection and the counts in Statistics. Toolbar,
 * row-menu and keyboard commands act on the clicked row or the whole selection. They go through
 * the owner for navigation, the sync engine, dialogs, confirmation and a reload of the listing.
 * Downloads go to the owner's Tasks and dropped files to its UploadAsync. Selection changes are
 * reported to the owner through OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.FilePicker;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.TransferData.Dialogs;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.Status;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.App.ViewModels.Main.TransferData;

/// <summary>
/// The open folder of a drive: sortable rows, multi-select, the row menu (open, download,
/// request, delete, rename, properties), new folder, delete and dropped-file upload.
/// </summary>
public sealed partial class ExplorerViewModel : ViewModelBase
{
    private readonly TransferDataViewModel _owner;
    /// <summary>
    /// The unsorted listing from the last Show; ApplySort rebuilds Items from it, so re-sorting
    /// needs no reload.
    /// </summary>
    private List<CloudItemDto> _all = new();

    public ObservableCollection<CloudItemDto> Items { get; } = new();
    /// <summary>
    /// Entries are filtered with OfType wherever they are read, so objects that are not items are
    /// ignored.
    /// </summary>
    public ObservableCollection<object> SelectedItems { get; } = new();
    public ExplorerStatusDto Statistics { get; } = new();

    public DriveEnum Drive { get; private set; } = DriveEnum.Input;
    public string CurrentPath { get; private set; } = "/";

    [ObservableProperty] private bool _isDetailLayout = true;
    [ObservableProperty] private bool _isHeaderVisible = true;
    [ObservableProperty] private ExplorerSortColumn _sortColumn = ExplorerSortColumn.Name;
    [ObservableProperty] private bool _isSortAscending = true;

    public ExplorerViewModel(TransferDataViewModel owner)
    {
        _owner = owner;
        // Every selection change updates the selection in Statistics and the download and
        // selection-info flags, then notifies the owner.
        SelectedItems.CollectionChanged += (_, _) =>
        {
            Statistics.SelectedItems = SelectedItems.OfType<IBaseItemDto>().ToList();
            OnPropertyChanged(nameof(CanDownload));
            OnPropertyChanged(nameof(IsSelectionInfoVisible));
            _owner.OnSelectionChanged();
        };
    }

    public bool IsListEmpty => Items.Count == 0;
    /// <summary>Uploads go into INPUT; OUTPUT holds the machines' results.</summary>
    public bool CanUpload => Drive == DriveEnum.Input;
    public bool AcceptsFileDrop => CanUpload;
    /// <summary>In S3 mode the engine downloads from OUTPUT's bucket only.</summary>
    public bool CanDownload => SelectedItems.Count > 0 && (Drive == DriveEnum.Output || _owner.ServerType == EnumTranferServerType.Sftp);
    /// <summary>
    /// Download-all is offered only for a non-empty OUTPUT folder.
    /// </summary>
    public bool CanDownloadAll => Drive == DriveEnum.Output && Items.Count > 0;
    public bool CanModify => true;
    public bool CanCreateFolder => true;
    public bool IsSelectionInfoVisible => SelectedItems.Count > 0;

    internal void Show(DriveEnum drive, string path, List<CloudItemDto> items)
    {
        Drive = drive;
        CurrentPath = path;
        _all = items;
        // The selection is cleared for each new listing, which also runs the selection handler set
        // up in the constructor.
        SelectedItems.Clear();
        Statistics.TotalFolders = items.Count(i => i.TypeItem == TypeItemEnum.FOLDER);
        Statistics.TotalFiles = items.Count(i => i.TypeItem == TypeItemEnum.FILE);
        // Only files count toward the total size; folders add nothing.
        Statistics.TotalFilesSize = items.Where(i => i.TypeItem == TypeItemEnum.FILE).Sum(i => i.Size);
        Statistics.TotalItems = items.Count;
        ApplySort();
        // These flags depend on Drive or Items, so they are raised by hand once the new listing is
        // in place.
        foreach (var name in new[] { nameof(CanUpload), nameof(AcceptsFileDrop), nameof(CanDownload), nameof(CanDownloadAll) })
            OnPropertyChanged(name);
    }

    private void ApplySort()
    {
        // The key is typed as object so one function can cover text, dates and sizes; any other
        // column sorts by name.
        Func<CloudItemDto, object?> key = SortColumn switch
        {
            ExplorerSortColumn.Type => i => i.FileTypeHumanReadable,
            ExplorerSortColumn.Date => i => i.DateModified,
            ExplorerSortColumn.Size => i => i.Size,
            _ => i => i.Name,
        };
        // Folders stay above files whichever way the column sorts.
        var folders = _all.OrderBy(i => i.TypeItem != TypeItemEnum.FOLDER);
        // For example, sorting by size descending lists the folders first, largest first among
        // them, then the files from largest to smallest.
        var sorted = IsSortAscending ? folders.ThenBy(key) : folders.ThenByDescending(key);
        Items.Clear();
        foreach (var item in sorted)
            Items.Add(item);
        OnPropertyChanged(nameof(IsListEmpty));
    }

    [RelayCommand]
    private void Sort(ExplorerSortColumn column)
    {
        // Worked out before SortColumn changes: a new column sorts ascending, and clicking the
        // current column flips the direction.
        IsSortAscending = column != SortColumn || !IsSortAscending;
        SortColumn = column;
        ApplySort();
    }

    [RelayCommand]
    private async Task Open(CloudItemDto? item)
    {
        // Only folders open; a file row does nothing.
        if (item?.TypeItem == TypeItemEnum.FOLDER)
            await _owner.NavigateAsync(item.DriveType, item.Path);
    }

    /// <summary>The row menu: runs the clicked entry on its item.</summary>
    [RelayCommand]
    private async Task ToggleColumn(ExplorerItemContextMenuDto? menu)
    {
        // The menu's item must be a CloudItemDto, or the click is ignored.
        if (menu?.Item is not CloudItemDto item) return;
        switch (menu.TypeContextMenu)
        {
            case TypeItemContextMenuEnum.OPEN: await Open(item); break;
            case TypeItemContextMenuEnum.DOWNLOAD: await _owner.Tasks.DownloadCommand.ExecuteAsync(Targets(item)); break;
            case TypeItemContextMenuEnum.REQUEST_DOWNLOAD:
                // The engine is fetched through the owner first; it then gets the target paths for
                // an output sync request.
                await (await _owner.EngineAsync()).RequestOutputSync(Targets(item).Select(i => i.Path));
                break;
            case TypeItemContextMenuEnum.DELETE: await DeleteItemsAsync(Targets(item)); break;
            case TypeItemContextMenuEnum.RENAME: await RenameAsync(item); break;
            case TypeItemContextMenuEnum.PROPERTIES:
                // The dialog model is resolved from the container and initialised with the clicked
                // row only, even when several rows are selected.
                var properties = _owner.Services.GetRequiredService<PropertiesDialogViewModel>();
                properties.Initialize(item);
                await _owner.Dialogs.ShowAsync(properties);
                break;
        }
    }

    // A menu on a selected row acts on the whole selection, else on the clicked row.
    private List<CloudItemDto> Targets(CloudItemDto item)
    {
        var selected = SelectedItems.OfType<CloudItemDto>().ToList();
        // With rows A and B selected, a menu on B acts on both; a menu on an unselected row C acts
        // on C alone.
        return selected.Contains(item) ? selected : new List<CloudItemDto> { item };
    }

    internal async Task RenameAsync(CloudItemDto item)
    {
        var rename = _owner.Services.GetRequiredService<RenameItemDialogViewModel>();
        rename.Initialize(item);
        // The listing reloads only when the dialog reports a rename; a null result or a cancel
        // leaves it as it is.
        if ((await _owner.Dialogs.ShowAsync(rename))?.Renamed == true)
            await _owner.RefreshAsync();
    }

    [RelayCommand]
    private async Task NewFolder()
    {
        var dialog = _owner.Services.GetRequiredService<NewFolderDialogViewModel>();
        // The folder is created in the drive and path that are currently open.
        dialog.Initialize(Drive, CurrentPath);
        if ((await _owner.Dialogs.ShowAsync(dialog))?.Created == true)
            await _owner.RefreshAsync();
    }

    [RelayCommand]
    private Task Delete() => DeleteItemsAsync(SelectedItems.OfType<CloudItemDto>().ToList());

    /// <summary>
    /// Runs the same deletion as the toolbar button.
    /// </summary>
    [RelayCommand]
    private Task DeleteFromKeyboard() => Delete();

    /// <summary>Asks once, then deletes each item on its drive and lists the folder again.</summary>
    public async Task DeleteItemsAsync(List<CloudItemDto> items)
    {
        // An empty list returns before any prompt is shown.
        if (items.Count == 0) return;
        var loc = LocalizationService.Instance;
        // The prompt names the single item, or a count such as "3 items".
        var what = items.Count == 1 ? items[0].Name : $"{items.Count} items";
        if (!await _owner.ConfirmAsync(loc["TransferData.Delete"], string.Format(loc["TransferData.Explorer.DeleteConfirmFormat"], what))) return;
        var engine = await _owner.EngineAsync();
        try
        {
            // Items are deleted one after another, each with its own folder flag and INPUT flag.
            // The first failure leaves the loop and is shown, and items already deleted stay
            // deleted.
            foreach (var item in items)
                await engine.Delete(item.Path, item.TypeItem == TypeItemEnum.FOLDER, CancellationToken.None, item.DriveType == DriveEnum.Input);
        }
        catch (Exception ex)
        {
            Notify(ex.Message, NotificationLevel.Error);
        }
        // The listing reloads after success or failure alike, so it shows whatever was actually
        // removed.
        await _owner.RefreshAsync();
    }

    /// <summary>Downloads every item of the open OUTPUT folder into a folder the user picks.</summary>
    [RelayCommand]
    private async Task DownloadAll()
    {
        // Works on all sorted rows in Items, not on the selection.
        if (Items.Count == 0) return;
        var folder = await _owner.Services.GetRequiredService<IFilePickerService>().OpenFolderAsync();
        if (string.IsNullOrEmpty(folder)) return;
        // The tasks pane is opened before the downloads are queued.
        _owner.IsTasksOpen = true;
        await _owner.Tasks.DownloadAsync(Items.ToList(), folder);
    }

    /// <summary>
    /// An empty path goes to the root of the open drive.
    /// </summary>
    [RelayCommand]
    private Task QuickAccess(string? path) => _owner.NavigateAsync(Drive, string.IsNullOrEmpty(path) ? "/" : path);

    /// <summary>
    /// An empty drop does nothing; other paths are passed to the owner unchanged.
    /// </summary>
    public Task HandleFilesDroppedAsync(List<string> paths)
        => paths.Count == 0 ? Task.CompletedTask : _owner.UploadAsync(paths);
}
