/*
 * Copies text to the system clipboard through the main desktop window's top level, and does
 * nothing when there is no desktop lifetime, window or clipboard.
 */
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input.Platform;

namespace SollaTro.App.Services.Clipboard;

public sealed class ClipboardService : IClipboardService
{
    public async Task SetTextAsync(string text)
    {
        var topLevel = GetTopLevel();
        // The pattern binds the clipboard to a local, so the awaited call below never sees a null.
        if(topLevel?.Clipboard is not { } clipboard)
        {
            return;
        }

        await clipboard.SetTextAsync(text);
    }

    private static TopLevel? GetTopLevel()
    {
        return Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            ? TopLevel.GetTopLevel(desktop.MainWindow)
            : null;
    }
}
