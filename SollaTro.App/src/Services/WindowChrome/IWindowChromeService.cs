using Avalonia.Controls;

namespace SollaTro.App.Services.WindowChrome;

public interface IWindowChromeService
{
    /// <summary>
    /// A false return means another instance already holds the lock; TryNotifyExistingInstance is
    /// the follow-up in that case.
    /// </summary>
    bool AcquireSingleInstanceLock();

    /// <summary>
    /// If another instance already holds the lock, signals it to show/raise its main window
    /// and returns true — so a second launch hands off to the running one instead of only brief-flashing and quitting.
    /// Returns false when no other instance is reachable (e.g. a hard IPC failure) → caller falls back to the old quiet exit.
    /// </summary>
    bool TryNotifyExistingInstance();

    /// <summary>
    /// The window operations below act on the attached window, so attach it before calling them.
    /// </summary>
    void AttachWindow(Window window);

    void Minimize();

    void ToggleMaximizeRestore();

    void Close();

    void ShowWindow();

    void ExitApplication();

    /// <summary>
    /// Consulted on every main-window close request. true = hide to the tray instead of
    /// closing; the app's close flow flips it false at logout/exit so main
    /// windows close genuinely.
    /// </summary>
    Func<bool> ShouldMinimizeToTrayOnClose { get; set; }
}
