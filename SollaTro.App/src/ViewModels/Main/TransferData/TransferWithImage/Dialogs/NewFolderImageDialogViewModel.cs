/*
 * Collects a name for a new folder under the image path given to Initialize and passes Close a
 * result saying whether a folder was created. Create trims the name and stops with a localized
 * error when it is empty or the image is not mounted. Otherwise it lists the parent's directories
 * to detect a clash. On a clash it works out a free "name (n)" and asks through a confirmation
 * dialog resolved from the service provider, switching to that name only on yes. Initialize clears
 * the name and error left from an earlier use, so it should run before each showing.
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
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.Dialogs;

/// <summary>
/// Created is true only after CreateDirectoryAsync has completed; Cancel reports false.
/// </summary>
public sealed record NewFolderImageDialogResult(bool Created);

public sealed partial class NewFolderImageDialogViewModel
    : DialogViewModelBase<NewFolderImageDialogResult>
{
    private readonly IImageMountProvider _imageMount;
    private readonly ILocalizationService _loc;
    private readonly IDialogService _dialogs;
    private readonly IServiceProvider _services;
    /// <summary>
    /// Parent directory in image-path form; "/" is the root, and Join depends on that exact string.
    /// </summary>
    private string _currentPath = "/";

    [ObservableProperty] private string _folderName = string.Empty;
    [ObservableProperty] private string? _errorMessage;

    public NewFolderImageDialogViewModel(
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

    public void Initialize(string currentPath)
    {
        _currentPath = currentPath;
        FolderName = string.Empty;
        ErrorMessage = null;
    }

    [RelayCommand]
    private async Task Create()
    {
        // Trimming first makes a name of only spaces count as empty, and strips outer whitespace
        // from the created folder.
        string name = FolderName.Trim();
        if (string.IsNullOrEmpty(name))
        {
            ErrorMessage = _loc["TransferData.Common.FolderNameEmpty"];
            return;
        }

        // The finally block clears IsBusy on every exit, including the early returns and any
        // exception from the image calls, which is not caught here and propagates out of the
        // command.
        IsBusy = true;
        try
        {
            if (!_imageMount.IsMounted)
            {
                ErrorMessage = _loc["TransferData.Common.NotConnected"];
                return;
            }

            // Same name -> confirmation; yes adopts a unique "name (n)" that does
            // not exist yet, no keeps the dialog open.
            var existingItems = await _imageMount.ListAsync(_currentPath);
            // Only directories are compared, and without regard to case, so a file of the same
            // name is no clash while "Docs" clashes with "docs".
            var existingNames = existingItems
                .Where(x => x.IsDirectory)
                .Select(x => x.Name)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
            if (existingNames.Contains(name))
            {
                string suffixed = FirstFreeName(name,
                    cand => !existingNames.Contains(cand));

                var confirm = _services.GetRequiredService<ConfirmDialogViewModel>();
                confirm.Initialize(
                    string.Format(
                        _loc["TransferData.Common.NameExistTitleFormat"],
                        name, suffixed),
                    _loc["TransferData.Common.NameExistMessageFolder"],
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

            await _imageMount.CreateDirectoryAsync(Join(_currentPath, name));
            Close(new NewFolderImageDialogResult(true));
        }
        finally
        {
            IsBusy = false;
        }
    }

    private static string Join(string parent, string name)
    {
        // Avoids a double slash at the root: ("/", "x") gives "/x", and ("/a", "x") gives "/a/x".
        return parent + (parent == "/" ? "" : "/") + name;
    }

    private static string FirstFreeName(string baseName, Func<string, bool> isFree)
    {
        // Tries "name (1)", "name (2)" and so on against the listing taken above; with "a" and "a
        // (1)" present it returns "a (2)". The GUID form is reached only if every numbered
        // candidate is taken.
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
        Close(new NewFolderImageDialogResult(false));
    }
}
