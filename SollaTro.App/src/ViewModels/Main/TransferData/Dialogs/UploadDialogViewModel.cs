/*
 * Lets the user pick a folder or files to upload and closes the dialog with the chosen local
 * paths, or with a null result on cancel. The pickers report a picked path that no longer exists
 * by throwing PickedPathMissingException. That exception is caught, a warning alert is shown, and
 * the upload dialog stays open so the user can pick again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.FilePicker;
using SollaTro.App.ViewModels.DialogsCommon;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.ViewModels.Main.TransferData.Dialogs;

public sealed record UploadDialogResult(IReadOnlyList<string> LocalPaths);

public sealed partial class UploadDialogViewModel : DialogViewModelBase<UploadDialogResult>
{
    private readonly IFilePickerService _filePicker;
    private readonly IDialogService _dialogs;
    private readonly ILocalizationService _loc;
    private readonly IServiceProvider _services;

    public override bool CanLightDismiss => true;

    public UploadDialogViewModel(
        IFilePickerService filePicker,
        IDialogService dialogs,
        ILocalizationService loc,
        IServiceProvider services)
    {
        _filePicker = filePicker;
        _dialogs = dialogs;
        _loc = loc;
        _services = services;
    }

    [RelayCommand]
    private async Task UploadFolder()
    {
        try
        {
            var folder = await _filePicker.OpenFolderAsync();
            // A null folder returns without closing, so the dialog stays open.
            if (folder is null)
            {
                return;
            }

            // The single folder is wrapped in a one-element array so the result has the same list
            // shape as a file selection.
            Close(new UploadDialogResult(new[] { folder }));
        }
        catch (PickedPathMissingException e)
        {
            await ShowMissingAsync(
                _loc["TransferData.Upload.FolderMissingTitle"],
                MissingMessage(
                    _loc["TransferData.Upload.FolderMissingMessage"],
                    _loc["TransferData.Upload.FolderMissingMessageFormat"],
                    e.Path));
        }
    }

    [RelayCommand]
    private async Task UploadFiles()
    {
        try
        {
            var files = await _filePicker.OpenFilesAsync();
            // An empty file selection leaves the dialog open instead of closing with an empty
            // list.
            if (files.Count == 0)
            {
                return;
            }

            Close(new UploadDialogResult(files));
        }
        catch (PickedPathMissingException e)
        {
            await ShowMissingAsync(
                _loc["TransferData.Upload.FileMissingTitle"],
                MissingMessage(
                    _loc["TransferData.Upload.FileMissingMessage"],
                    _loc["TransferData.Upload.FileMissingMessageFormat"],
                    e.Path));
        }
    }

    private async Task ShowMissingAsync(string title, string message)
    {
        // The alert view model is taken from the service provider on each call and then filled
        // with the title, message and a warning icon.
        AlertDialogViewModel vm = _services.GetRequiredService<AlertDialogViewModel>();
        vm.Initialize(title, message, DialogIcon.Warning);
        // The alert is awaited so the upload dialog waits until it closes, and the alert's bool
        // result is discarded.
        await _dialogs.ShowAsync<bool>(vm);
    }

    private static string MissingMessage(string generic, string format, string path)
    {
        // A null display name falls back to the generic text; otherwise the name fills the format,
        // so "{0} is missing" with "a.txt" gives "a.txt is missing".
        string? name = PickedPathMissingException.DisplayName(path);
        return name is null ? generic : string.Format(format, name);
    }

    [RelayCommand]
    private void Cancel()
    {
        // Cancel closes with a null result, which the caller can tell apart from a result holding
        // paths.
        Close(null);
    }
}
