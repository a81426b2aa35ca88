using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.ViewModels.Main.TransferData.Dialogs;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Helper.Unit;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.App.ViewModels.Main.TransferData;

/// <summary>
/// The folder tree: the INPUT and OUTPUT drives, their folders loaded as they are opened, the
/// selected node following the explorer, and the drives' used space.
/// </summary>
public sealed partial class TreeFolderViewModel : ViewModelBase
{
    private readonly TransferDataViewModel _owner;
    private CloudItemDto? _selected;

    public ObservableCollection<CloudItemDto> Items { get; }
    public DriveUsage StorageInfo { get; } = new();

    public TreeFolderViewModel(TransferDataViewModel owner)
    {
        _owner = owner;
        Items = new ObservableCollection<CloudItemDto> { Drive(DriveEnum.Input, "INPUT"), Drive(DriveEnum.Output, "OUTPUT") };
    }

    private static CloudItemDto Drive(DriveEnum drive, string name) => new()
    {
        Name = name, Path = "/", DriveType = drive, Icon = "ImageExtensionDrive",
        TypeItem = drive == DriveEnum.Input ? TypeItemEnum.DRIVE_INPUT : TypeItemEnum.DRIVE_OUTPUT,
        Childs = new ObservableCollection<CloudItemDto> { new() },
    };

    private static IEnumerable<CloudItemDto> Nodes(CloudItemDto node)
        => new[] { node }.Concat((node.Childs ?? new()).SelectMany(Nodes));

    /// <summary>Marks the listed folder's node, fills its children from the listing, and counts the drives.</summary>
    internal void Show(DriveEnum drive, string path, IEnumerable<CloudItemDto> folders)
    {
        var node = Items.SelectMany(Nodes).FirstOrDefault(n => n.DriveType == drive && n.Path == path && n.Name is not null);
        if (node is not null)
        {
            node.Childs = new ObservableCollection<CloudItemDto>(folders.Select(Child));
            if (_selected is not null) _selected.IsSelected = false;
            node.IsSelected = true;
            _selected = node;
            // The folders above the listed one open, so its node shows.
            foreach (var parent in Items.SelectMany(Nodes).Where(n => n.Childs?.Contains(node) == true))
                parent.IsExpanded = true;
        }
        if (path == "/")
        {
            _ = CountAsync(DriveEnum.Input);
            _ = CountAsync(DriveEnum.Output);
        }
    }

    /// <summary>Back to the two unopened drives, nothing selected, the usage unknown.</summary>
    internal void Clear()
    {
        _selected = null;
        Items.Clear();
        Items.Add(Drive(DriveEnum.Input, "INPUT"));
        Items.Add(Drive(DriveEnum.Output, "OUTPUT"));
        StorageInfo.ZUsedText = StorageInfo.YUsedText = "-";
    }

    // A folder gets one empty child so its expander shows until it is opened.
    private static CloudItemDto Child(CloudItemDto folder)
    {
        folder.Childs = new ObservableCollection<CloudItemDto> { new() };
        return folder;
    }

    private async Task CountAsync(DriveEnum drive)
    {
        try
        {
            var used = await (await _owner.EngineAsync()).GetSizeFolder("/", drive == DriveEnum.Input);
            if (drive == DriveEnum.Input) StorageInfo.ZUsedText = ConvertByteToHumanReadable.Convert(used);
            else StorageInfo.YUsedText = ConvertByteToHumanReadable.Convert(used);
        }
        catch (Exception)
        {
            // The usage line keeps its placeholder.
        }
    }

    [RelayCommand]
    private Task Select(CloudItemDto? item)
        => item?.Name is null ? Task.CompletedTask : _owner.NavigateAsync(item.DriveType, item.Path);

    /// <summary>Opens or closes a node; opening lists its folders.</summary>
    [RelayCommand]
    private async Task Expand(CloudItemDto? item)
    {
        if (item?.Name is null) return;
        item.IsExpanded = !item.IsExpanded;
        if (!item.IsExpanded) return;
        var engine = await _owner.EngineAsync();
        var folders = await engine.GetListObjects(item.Path, EnumTypeObject.FOLDER, item.DriveType == DriveEnum.Input);
        item.Childs = new ObservableCollection<CloudItemDto>(folders.Where(f => f.IsFolder)
            .Select(f => Child(CloudItemDto.Map(f, item.DriveType, _owner.ServerType))));
    }

    /// <summary>Deletes the selected folder (never a drive).</summary>
    [RelayCommand]
    private async Task DeleteSelected()
    {
        if (_selected is not { TypeItem: TypeItemEnum.FOLDER } folder) return;
        await _owner.Explorer.DeleteItemsAsync(new List<CloudItemDto> { folder });
        var up = folder.Path.LastIndexOf('/');
        await _owner.NavigateAsync(folder.DriveType, up <= 0 ? "/" : folder.Path[..up]);
    }

    [RelayCommand]
    private async Task ContextMenu(ExplorerItemContextMenuDto? menu)
    {
        if (menu?.Item is not CloudItemDto item) return;
        if (menu.TypeContextMenu == TypeItemContextMenuEnum.DELETE)
            await _owner.Explorer.DeleteItemsAsync(new List<CloudItemDto> { item });
        else if (menu.TypeContextMenu == TypeItemContextMenuEnum.RENAME)
            await _owner.Explorer.RenameAsync(item);
        else
            await _owner.Explorer.ToggleColumnCommand.ExecuteAsync(menu);
    }

    [RelayCommand]
    private Task ShowCloudInfo()
        => _owner.Dialogs.ShowAsync(_owner.Services.GetRequiredService<DriveInformationDialogViewModel>());
}

/// <summary>Used space of the INPUT (Z:) and OUTPUT (Y:) drives; the plan's totals are not known here.</summary>
public sealed partial class DriveUsage : ObservableObject
{
    [ObservableProperty] private string _zUsedText = "-";
    [ObservableProperty] private string _yUsedText = "-";
    public string ZTotalText => "-";
    public string YTotalText => "-";
    public string ZBarBrushKey => "GreenBrush";
    public string YBarBrushKey => "GreenBrush";
    public double ZUsagePercent => 0;
    public double YUsagePercent => 0;
}
