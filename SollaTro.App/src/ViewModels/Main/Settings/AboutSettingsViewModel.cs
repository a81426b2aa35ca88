/*
 * Shows read-only facts on the About tab: the localized app name and version, the assembly's
 * informational version, the operating system, runtime, architecture and machine name as the
 * runtime reports them, a device fingerprint, and the session's user name and id. Two commands
 * open the website and move to the support tab.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.AppUpdate;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Settings;

/// <summary>The About tab: this build, the system it runs on and the signed-in account.</summary>
public sealed partial class AboutSettingsViewModel : ViewModelBase
{
    private const string WebsiteUrl = "https://vendor.example/";

    private readonly ILocalizationService _localization;
    private readonly ISessionService _session;
    private readonly IDialogService _dialogs;
    private readonly IMainNavigator _navigator;
    private string? _deviceId;

    public AboutSettingsViewModel(ILocalizationService localization, ISessionService session, IDialogService dialogs, IMainNavigator navigator)
    {
        _localization = localization;
        _session = session;
        _dialogs = dialogs;
        _navigator = navigator;
    }

    public string AppName => _localization["Settings.AppName"];
    public string AppVersion => string.Format(_localization["Dialogs.Update.VersionFormat"], AppUpdateService.CurrentVersion);
    /// <summary>
    /// Empty when the assembly carries no informational version attribute.
    /// </summary>
    public string BuildInfo => typeof(AboutSettingsViewModel).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? string.Empty;
    public string OperatingSystem => RuntimeInformation.OSDescription;
    public string FrameworkDescription => RuntimeInformation.FrameworkDescription;
    public string Architecture => RuntimeInformation.OSArchitecture.ToString();
    public string MachineName => Environment.MachineName;
    /// <summary>
    /// Generated on first read and kept for the life of this view model, so later reads reuse the
    /// same value.
    /// </summary>
    public string DeviceId => _deviceId ??= DeviceFingerprint.Generate();
    public string UserName => _session.Username;
    public string AccountId => _session.UserId;

    [RelayCommand]
    private static void OpenWebsite() => OpenUrl(WebsiteUrl);

    /// <summary>Closes the settings and shows the support tab.</summary>
    [RelayCommand]
    private void OpenSupport()
    {
        // The settings dialog closes before the navigator switches tabs, so the support tab is
        // left showing.
        _dialogs.CloseCurrent();
        _navigator.ShowTab("support");
    }
}
