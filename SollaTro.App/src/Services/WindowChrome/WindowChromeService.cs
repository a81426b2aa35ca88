/*
 * Owns the process-wide single-instance lock and, once AttachWindow is called, the main window.
 * The title-bar actions act on that window and do nothing before one is attached. Closing either
 * hides the window to the tray or shuts the application down, and ExitApplication ignores repeat
 * calls.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using SollaTro.Core.Common;

namespace SollaTro.App.Services.WindowChrome;

/// <summary>
/// The main window's title-bar actions and the single-instance lock (an exclusive lock file in the
/// config directory, held until the process ends).
/// </summary>
public sealed class WindowChromeService : IWindowChromeService
{
    private Window? _window;
    private FileStream? _lock;
    private bool _exiting;

    public Func<bool> ShouldMinimizeToTrayOnClose { get; set; } = () => false;

    public bool AcquireSingleInstanceLock()
    {
        try
        {
            Directory.CreateDirectory(AppPaths.GetConfigDirectory());
            // FileShare.None makes a second process's open fail with an IOException, which is read
            // as another instance running. The stream stays open in the field, so the lock lasts
            // as long as the process.
            _lock = new FileStream(Path.Combine(AppPaths.GetConfigDirectory(), "instance.lock"),
                FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            return true;
        }
        catch (IOException)
        {
            return false;
        }
    }

    public bool TryNotifyExistingInstance() => SingleInstanceActivation.TryNotifyExisting(TimeSpan.FromSeconds(2));

    public void AttachWindow(Window window)
    {
        _window = window;
        window.Closing += (_, e) =>
        {
            // The callback is read on each close, so a setting changed later takes effect without
            // attaching the window again.
            if (ShouldMinimizeToTrayOnClose())
            {
                e.Cancel = true;
                window.Hide();
                return;
            }

            ExitApplication();
        };
    }

    public void Minimize()
    {
        if (_window is not null)
            _window.WindowState = WindowState.Minimized;
    }

    public void ToggleMaximizeRestore()
    {
        if (_window is not null)
            _window.WindowState = _window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
    }

    public void Close() => _window?.Close();

    public void ShowWindow()
    {
        if (_window is null)
            return;
        _window.Show();
        if (_window.WindowState == WindowState.Minimized)
            _window.WindowState = WindowState.Normal;
        _window.Activate();
    }

    public void ExitApplication()
    {
        // Shutdown closes the window, whose Closing handler calls this again.
        if (_exiting)
            return;
        _exiting = true;
        // Cleared so the Closing event raised during shutdown cannot cancel it by hiding the
        // window to the tray.
        ShouldMinimizeToTrayOnClose = () => false;
        (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
    }
}
