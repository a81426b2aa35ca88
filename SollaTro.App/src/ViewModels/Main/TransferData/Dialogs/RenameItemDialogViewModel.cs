/*
 * Runs a dialog that renames one item in place. Initialize stores the item and prefills its
 * current name. Confirm trims the new name and closes without renaming if it is empty or
 * unchanged. Otherwise it builds the target path in the item's parent folder and checks whether it
 * exists. On a clash it proposes the first free suffixed name, keeping a file's extension, and
 * asks for confirmation through a dialog. It then calls the provider's Rename: a null result shows
 * an error and keeps the dialog open, and success closes with the new path.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Sync;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Sync.Util;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.ViewModels.Main.TransferData.Dialogs;

public sealed record RenameItemDialogResult(bool Renamed, string? NewPath = null);

public sealed partial class RenameItemDialogViewModel : DialogViewModelBase<RenameItemDialogResult>
{
    private readonly ISyncEngineProvider _syncEngine;
    private readonly ILocalizationService _loc;
    private readonly IDialogService _dialogs;
    private readonly IServiceProvider _services;

    /// <summary>
    /// This is null until Initialize runs, and Confirm dereferences it, so Initialize must come
    /// first.
    /// </summary>
    private CloudItemDto _item = null!;

    [ObservableProperty] private string _newName = string.Empty;
    [ObservableProperty] private string? _errorMessage;

    public RenameItemDialogViewModel(
        ISyncEngineProvider syncEngine,
        ILocalizationService loc,
        IDialogService dialogs,
        IServiceProvider services)
    {
        _syncEngine = syncEngine;
        _loc = loc;
        _dialogs = dialogs;
        _services = services;
    }

    public void Initialize(CloudItemDto item)
    {
        _item = item;
        NewName = item.Name;
        ErrorMessage = null;
    }

    [RelayCommand]
    private async Task Confirm()
    {
        var name = NewName.Trim();
        // The comparison is ordinal, so a change in letter case alone counts as a new name.
        if (string.IsNullOrEmpty(name) || name == _item.Name)
        {
            Close(new RenameItemDialogResult(false));
            return;
        }

        IsBusy = true;
        try
        {
            // The new name is joined to the item's current parent, so the item stays in the same
            // folder.
            var parent = Utils.GetPathParentFolder(_item.Path);
            var isFolder = _item.TypeItem == TypeItemEnum.Folder;
            var isInput = _item.DriveType == DriveEnum.Input;

            await _syncEngine.EnsureInitializedAsync();
            var provider = _syncEngine.GetOrCreate();

            if (provider.CheckExist(Join(parent, name), isFolder, isInput))
            {
                // Only files whose name has a non-empty stem keep an extension. "report.pdf" gives
                // ".pdf", ".gitignore" gives "" so the whole name becomes the stem, and folders
                // keep any dots in the stem.
                var ext = isFolder || Path.GetFileNameWithoutExtension(name).Length == 0 ? "" : Path.GetExtension(name);
                var stem = name[..(name.Length - ext.Length)];
                // If "report.pdf" is taken, the candidates are "report (1).pdf", then "report
                // (2).pdf", and so on.
                var suffixed = FirstFreeName(stem, i => !provider.CheckExist(Join(parent, i + ext), isFolder, isInput)) + ext;
                var confirm = _services.GetRequiredService<ConfirmDialogViewModel>();
                // The title shows the item's old name next to the proposed free name, and the
                // message text depends on whether the item is a folder or a file.
                confirm.Initialize(
                    string.Format(_loc["TransferData.Common.NameExistTitleFormat"], _item.Name, suffixed),
                    isFolder
                        ? _loc["TransferData.Common.NameExistMessageFolder"]
                        : _loc["TransferData.Common.NameExistMessageFile"]);

                // Declining returns without closing, so the dialog stays open, and finally still
                // clears IsBusy.
                if (!await _dialogs.ShowAsync(confirm)) return;
                name = suffixed;
            }

            var toPath = Join(parent, name);
            // Rename receives the item's full old path and the full joined target path.
            var renamed = await provider.Rename(_item.Path, toPath, isFolder, CancellationToken.None, isInput);

            if (renamed is null)
            {
                ErrorMessage = _loc["TransferData.Common.RenameFailed"];
                return;
            }

            Close(new RenameItemDialogResult(true, toPath));
        }
        finally
        {
            IsBusy = false;
        }
    }

    // Platform-independent join: current path is always forward-slash based.
    private static string Join(string parent, string name) => parent + (parent == "/" ? "" : "/") + name;

    /// <summary>
    /// Works the same way as the folder dialog's version: it tries suffixes from 1 upward and falls
    /// back to a hyphen-free GUID.
    /// </summary>
    private static string FirstFreeName(string baseName, Func<string, bool> isFree)
    {
        for (var i = 1; i < int.MaxValue; i++)
        {
            var candidate = $"{baseName} ({i})";
            if (isFree(candidate)) return candidate;
        }
        return $"{baseName} ({Guid.NewGuid():N})";
    }

    /// <summary>
    /// Cancel closes the dialog with Renamed false and a null NewPath.
    /// </summary>
    [RelayCommand]
    private void Cancel() => Close(new RenameItemDialogResult(false));
}
