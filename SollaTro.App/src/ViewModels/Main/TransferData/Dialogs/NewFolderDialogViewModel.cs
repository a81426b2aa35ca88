/*
 * Runs a dialog that creates a folder at a path on a drive. Initialize must run before the dialog
 * is shown: it sets the drive and path and clears any earlier input and error. Create trims the
 * name, rejects an empty one, and asks the sync provider whether the joined path already exists.
 * On a clash it offers the first free "name (n)" through a confirm dialog. A null result from
 * CreateFolder shows an error and keeps the dialog open. Success closes the dialog with Created
 * true, and Cancel closes it with false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Sync;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Enums.Explorer;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.ViewModels.Main.TransferData.Dialogs;

public sealed record NewFolderDialogResult(bool Created);

public sealed partial class NewFolderDialogViewModel : DialogViewModelBase<NewFolderDialogResult>
{
    private readonly ISyncEngineProvider _syncEngine;
    private readonly ILocalizationService _loc;
    private readonly IDialogService _dialogs;
    private readonly IServiceProvider _services;

    private DriveEnum _drive;
    /// <summary>
    /// Paths use forward slashes with "/" as the root, which is the form Join expects.
    /// </summary>
    private string _currentPath = "/";

    [ObservableProperty] private string _folderName = string.Empty;
    [ObservableProperty] private string? _errorMessage;

    public NewFolderDialogViewModel(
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

    public void Initialize(DriveEnum drive, string currentPath)
    {
        _drive = drive;
        _currentPath = currentPath;
        FolderName = string.Empty;
        ErrorMessage = null;
    }

    [RelayCommand]
    private async Task Create()
    {
        var name = FolderName.Trim();
        if (string.IsNullOrEmpty(name))
        {
            ErrorMessage = _loc["TransferData.Common.FolderNameEmpty"];
            return;
        }

        IsBusy = true;
        try
        {
            // Only DriveEnum.Input sets this flag; every other drive value, including Output, is
            // passed as false.
            var isInput = _drive == DriveEnum.Input;
            await _syncEngine.EnsureInitializedAsync();
            var provider = _syncEngine.GetOrCreate();

            // The second argument is true because the check is for a folder. Join("/", "Docs")
            // gives "/Docs", and Join("/a", "Docs") gives "/a/Docs".
            if (provider.CheckExist(Join(_currentPath, name), true, isInput))
            {
                // If "Docs" and "Docs (1)" both exist, the proposed name is "Docs (2)".
                var suffixed = FirstFreeName(name, i => !provider.CheckExist(Join(_currentPath, i), true, isInput));
                var confirm = _services.GetRequiredService<ConfirmDialogViewModel>();
                confirm.Initialize(
                    string.Format(_loc["TransferData.Common.NameExistTitleFormat"], name, suffixed),
                    _loc["TransferData.Common.NameExistMessageFolder"]);

                // Declining returns without closing, so the dialog stays open with the typed name,
                // and finally still clears IsBusy.
                if (!await _dialogs.ShowAsync(confirm)) return;
                name = suffixed;
            }

            // CreateFolder receives the parent path and the bare name separately, not the joined
            // path.
            var created = await provider.CreateFolder(_currentPath, name, CancellationToken.None, isInput);
            if (created is null)
            {
                ErrorMessage = _loc["TransferData.Common.CreateFolderFailed"];
                return;
            }

            Close(new NewFolderDialogResult(true));
        }
        finally
        {
            IsBusy = false;
        }
    }

    // Platform-independent join: current path is always forward-slash based.
    private static string Join(string parent, string name) => parent + (parent == "/" ? "" : "/") + name;

    /// <summary>
    /// Tries suffixes from 1 upward and returns the first one isFree accepts. The GUID form is
    /// reached only if every integer below int.MaxValue is taken.
    /// </summary>
    private static string FirstFreeName(string baseName, Func<string, bool> isFree)
    {
        for (var i = 1; i < int.MaxValue; i++)
        {
            var candidate = $"{baseName} ({i})";
            if (isFree(candidate)) return candidate;
        }
        // The "N" format writes the GUID as 32 hex digits with no hyphens.
        return $"{baseName} ({Guid.NewGuid():N})";
    }

    [RelayCommand]
    private void Cancel() => Close(new NewFolderDialogResult(false));
}
