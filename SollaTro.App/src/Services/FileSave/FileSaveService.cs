/*
 * Lets the user choose a save location and writes a byte array there. The picker always runs on
 * the UI thread, and calls from other threads are dispatched to it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using Avalonia.Threading;

namespace SollaTro.App.Services.FileSave;

/// <summary>
/// Saves byte content through Avalonia's storage save picker.
/// Returns <see langword="false"/> when no storage provider is available or
/// the picker is cancelled.
/// </summary>
public sealed class FileSaveService : IFileSaveService
{
    public Task<bool> SaveAsync(string suggestedFileName, byte[] content)
    {
        if(Dispatcher.UIThread.CheckAccess())
        {
            return SaveOnUiThreadAsync(suggestedFileName, content);
        }

        // InvokeAsync with a task-returning function yields the inner task's result, so callers
        // get the save outcome and not just the completion of the dispatch.
        return Dispatcher.UIThread.InvokeAsync(() => SaveOnUiThreadAsync(suggestedFileName, content));
    }

    private static async Task<bool> SaveOnUiThreadAsync(string suggestedFileName, byte[] content)
    {
        var topLevel = GetTopLevel();
        if(topLevel?.StorageProvider is null)
        {
            return false;
        }

        // Example: report.csv gives extension csv, pattern *.csv and the choice label CSV files; a
        // name without an extension gets no file type choices.
        var extension = Path.GetExtension(suggestedFileName).TrimStart('.');
        var options = new FilePickerSaveOptions
        {
            SuggestedFileName = suggestedFileName,
            DefaultExtension = extension,
            FileTypeChoices =
                string.IsNullOrEmpty(extension)
                    ? null
                    :
                    [
                        new FilePickerFileType(extension.ToUpperInvariant() + " files")
                        {
                            Patterns = ["*." + extension],
                        },
                    ],
        };

        var file = await topLevel.StorageProvider.SaveFilePickerAsync(options);
        // A null file means the picker was cancelled.
        if(file is null)
        {
            return false;
        }

        // Write errors propagate to the caller instead of returning false; the stream is disposed
        // either way.
        var stream = await file.OpenWriteAsync();
        try
        {
            await stream.WriteAsync(content);
            return true;
        }
        finally
        {
            await stream.DisposeAsync();
        }
    }

    private static TopLevel? GetTopLevel()
    {
        return Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            ? TopLevel.GetTopLevel(desktop.MainWindow)
            : null;
    }
}
