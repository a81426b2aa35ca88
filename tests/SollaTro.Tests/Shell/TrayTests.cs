/*
 * Checks closing to the tray and the tray icon's commands on a plain headless Window attached to
 * the window chrome service of the program's composition. With MinimizeToTray on, closing only
 * hides the window and the tray's show command brings it back. With it off, the window really
 * closes. The tray's quit command turns closing to the tray off, so the next close goes through.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels;
using SollaTro.App.ViewModels.Main.Settings;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Shell;

/// <summary>The tray icon's commands and closing to the tray, through App.BuildServices on a headless window.</summary>
[Collection(StandInCollection.Name)]
public sealed class TrayTests
{
    /// <summary>
    /// Builds the composition without signing in and attaches a fresh window to its chrome service
    /// before showing it.
    /// </summary>
    private static (IServiceProvider Services, Window Window) Compose()
    {
        var services = global::SollaTro.App.App.BuildServices(new WindowChromeService());
        var window = new Window();
        services.GetRequiredService<IWindowChromeService>().AttachWindow(window);
        window.Show();
        return (services, window);
    }

    [Fact]
    public Task Closing_with_minimize_to_tray_on_hides_the_window_and_the_tray_shows_it_again() => OnUi(() =>
    {
        var (services, window) = Compose();
        services.GetRequiredService<GeneralSettingsViewModel>().MinimizeToTray = true;
        var closed = false;
        window.Closed += (_, _) => closed = true;

        window.Close();
        // Closed never fired, so the close was cancelled and the window only hidden.
        Assert.False(closed);
        Assert.False(window.IsVisible);

        services.GetRequiredService<TrayIconViewModel>().ShowWindowCommand.Execute(null);
        Assert.True(window.IsVisible);
        return Task.CompletedTask;
    });

    [Fact]
    public Task Closing_with_minimize_to_tray_off_closes_the_window() => OnUi(() =>
    {
        var (services, window) = Compose();
        services.GetRequiredService<GeneralSettingsViewModel>().MinimizeToTray = false;
        var closed = false;
        window.Closed += (_, _) => closed = true;

        window.Close();

        Assert.True(closed);
        return Task.CompletedTask;
    });

    [Fact]
    public Task Quit_from_the_tray_ends_closing_to_the_tray() => OnUi(() =>
    {
        var (services, window) = Compose();
        var chrome = services.GetRequiredService<IWindowChromeService>();
        services.GetRequiredService<GeneralSettingsViewModel>().MinimizeToTray = true;

        services.GetRequiredService<TrayIconViewModel>().QuitCommand.Execute(null);

        // After quit the chrome service no longer minimizes on close, even though MinimizeToTray
        // is still true.
        Assert.False(chrome.ShouldMinimizeToTrayOnClose());
        window.Close();
        // The close now goes through, and the window is no longer visible.
        Assert.False(window.IsVisible);
        return Task.CompletedTask;
    });
}
