/*
 * Renames one image item, passed to Initialize, and passes Close whether the rename happened.
 * Confirm closes without change for an empty or identical name. Otherwise it lists the item's
 * parent folder and looks for a sibling of the same kind with the new name, ignoring case. On a
 * clash it proposes a free "name (n)", keeping a file's extension at the end, and renames only
 * after the user confirms. Any exception from these steps becomes a localized error and the dialog
 * is not closed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Sync;
using SollaTro.App.ViewModels;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Sync.Util;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.Dialogs;

/// <summary>
/// Renamed is true only after RenameAsync completes; empty, unchanged and cancelled input report
/// false.
/// </summary>
public sealed record RenameImageItemDialogResult(bool Renamed);

public sealed partial class RenameImageItemDialogViewModel
    : DialogViewModelBase<RenameImageItemDialogResult>
{
    private readonly IImageMountProvider _imageMount;
    private readonly ILocalizationService _loc;
    private readonly IDialogService _dialogs;
    private readonly IServiceProvider _services;
    /// <summary>
    /// Set by Initialize; Confirm reads its Name, Path and TypeItem, so Initialize must run first.
    /// </summary>
    private CloudItemDto _item = null!;

    [ObservableProperty] private string _newName = string.Empty;
    [ObservableProperty] private string? _errorMessage;

    public RenameImageItemDialogViewModel(
        IImageMountProvider imageMount,
        ILocalizationService loc,
        IDialogService dialogs,
        IServiceProvider services)
    {
        _imageMount = imageMount;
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
        string name = NewName.Trim();
        // The comparison with the old name is exact and case-sensitive, so only an identical
        // string closes without touching the image.
        if (string.IsNullOrEmpty(name) || name == _item.Name)
        {
            Close(new RenameImageItemDialogResult(false));
            return;
        }

        IsBusy = true;
        try
        {
            // Siblings are listed from the item's parent folder, while RenameAsync receives the
            // item's full path and only the bare new name.
            string parent = SollaTro.Sync.Util.Utils.GetPathParentFolder(_item.Path);
            bool isFolder = _item.TypeItem == TypeItemEnum.Folder;
            if (!_imageMount.IsMounted)
            {
                ErrorMessage = _loc["TransferData.Common.NotConnected"];
                return;
            }

            // Name already taken by a sibling of the same kind -> confirmation;
            // yes adopts a unique "name (n)", no keeps the dialog open.
            var existingItems = await _imageMount.ListAsync(parent);
            // Folders are compared only with folders and files only with files, so a file may take
            // a folder's name.
            var existingNames = existingItems
                .Where(x => x.IsDirectory == isFolder)
                .Select(x => x.Name)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            if (existingNames.Contains(name))
            {
                // For "report.txt" the extension is ".txt" and the base is "report", giving
                // "report (1).txt" when that is free. A folder, or a name like ".gitignore" with
                // nothing before its extension, gets no extension split, giving ".gitignore (1)".
                string ext = isFolder || Path.GetFileNameWithoutExtension(name).Length == 0 ? "" : Path.GetExtension(name);
                string suffixed = FirstFreeName(name[..(name.Length - ext.Length)],
                    cand => !existingNames.Contains(cand + ext)) + ext;

                var confirm = _services.GetRequiredService<ConfirmDialogViewModel>();
                // The title shows the current name and the proposed one, and the message text
                // differs for folders and files.
                confirm.Initialize(
                    string.Format(
                        _loc["TransferData.Common.NameExistTitleFormat"],
                        _item.Name, suffixed),
                    isFolder
                        ? _loc["TransferData.Common.NameExistMessageFolder"]
                        : _loc["TransferData.Common.NameExistMessageFile"],
                    null,
                    null,
                    DialogIcon.Confirm,
                    true,
                    false);
                if (!await _dialogs.ShowAsync(confirm))
                {
                    return;
                }

                name = suffixed;
            }

            await _imageMount.RenameAsync(_item.Path, name);
            Close(new RenameImageItemDialogResult(true));
        }
        catch (Exception)
        {
            // Covers failures of the listing, the confirmation and the rename alike; Close is not
            // called, so the user can edit and retry.
            ErrorMessage = _loc["TransferData.Common.RenameFailed"];
        }
        finally
        {
            IsBusy = false;
        }
    }

    private static string Join(string parent, string name)
    {
        return parent + (parent == "/" ? "" : "/") + name;
    }

    private static string FirstFreeName(string baseName, Func<string, bool> isFree)
    {
        // For example, with "a (1)" taken, this returns "a (2)". A file's extension is left out of
        // baseName, so the suffix goes before it.
        for (int i = 1; i < int.MaxValue; i++)
        {
            string candidate = $"{baseName} ({i})";
            if (isFree(candidate))
            {
                return candidate;
            }
        }

        return $"{baseName} ({Guid.NewGuid():N})";
    }

    [RelayCommand]
    private void Cancel()
    {
        Close(new RenameImageItemDialogResult(false));
    }
}
