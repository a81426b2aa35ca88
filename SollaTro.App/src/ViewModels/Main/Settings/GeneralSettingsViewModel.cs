using SollaTro.App.Services.Autostart;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Settings;
using SollaTro.App.Services.Sync;
using SollaTro.App.Services.WindowChrome;
using SollaTro.Core.Entity.Settings;

namespace SollaTro.App.ViewModels.Main.Settings;

/// <summary>
/// The General tab: start with the system, the language, closing to the tray and the transfer
/// bandwidth limits. Every change is written to the local settings at once.
/// </summary>
public sealed class GeneralSettingsViewModel : ViewModelBase, ITabLifecycle
{
    private readonly ISettingsService _settings;
    private readonly ILocalizationService _localization;
    private readonly IWindowChromeService _chrome;
    private readonly ISyncEngineProvider _engine;
    private readonly IAutostartService? _autostart;
    private bool _minimizeToTray;

    /// <param name="autostart">None where the platform has no implementation; the setting is then only saved.</param>
    public GeneralSettingsViewModel(ISettingsService settings, ILocalizationService localization, IWindowChromeService chrome, ISyncEngineProvider engine, IAutostartService? autostart = null)
    {
        _settings = settings;
        _localization = localization;
        _chrome = chrome;
        _engine = engine;
        _autostart = autostart;
    }

    private SettingsEntity Current => _settings.Current;

    public IReadOnlyList<LocaleOption> Languages => _localization.AvailableCultures;

    /// <summary>SetCulture saves the choice and refreshes every localized binding.</summary>
    public string SelectedLanguageCode
    {
        get => _localization.CurrentCulture;
        set { _localization.SetCulture(value); OnPropertyChanged(); }
    }

    public bool StartWithSystem
    {
        get => Current.StartupWithWindows;
        // A registration that fails keeps the setting at the state in effect.
        set => Save(() => Current.StartupWithWindows = _autostart?.SetEnabled(value) == false ? !value : value);
    }

    /// <summary>The settings hold no value for it, so closing to the tray lasts for this run.</summary>
    public bool MinimizeToTray
    {
        get => _minimizeToTray;
        set
        {
            if (SetProperty(ref _minimizeToTray, value))
                _chrome.ShouldMinimizeToTrayOnClose = () => value;
        }
    }

    /// <summary>Nothing tells whether this device hosts machines, so the renter's limits show.</summary>
    public bool IsHost => false;

    /// <summary>Upper end of the limit sliders, in KB/s as the sync engine applies them.</summary>
    public int MaxBandwidth => 100;

    public bool LimitBandwidth
    {
        get => Current.LimitBandwidth;
        set => Save(() => Current.LimitBandwidth = value, nameof(LimitRemoteBandwidth));
    }

    /// <summary>The renter's switch for the same limit the upload and download sliders set.</summary>
    public bool LimitRemoteBandwidth
    {
        get => Current.LimitBandwidth;
        set => Save(() => Current.LimitBandwidth = value, nameof(LimitBandwidth));
    }

    public int UploadLimit
    {
        get => Current.UploadLimit;
        set => Save(() => Current.UploadLimit = value);
    }

    public int DownloadLimit
    {
        get => Current.DownloadLimit;
        set => Save(() => Current.DownloadLimit = value);
    }

    /// <summary>Transfers at the same time; the sync engine reads them as UploadLimitS3 and DownloadLimitS3.</summary>
    public int SessionUploadLimit
    {
        get => Current.UploadLimitS3;
        set => Save(() => Current.UploadLimitS3 = value);
    }

    public int SessionDownloadLimit
    {
        get => Current.DownloadLimitS3;
        set => Save(() => Current.DownloadLimitS3 = value);
    }

    /// <summary>Re-reads the settings, which the starter's language choice may have changed.</summary>
    public void OnTabActivated() => OnPropertyChanged(string.Empty);

    private void Save(Action apply, string? alsoChanged = null, [System.Runtime.CompilerServices.CallerMemberName] string? name = null)
    {
        apply();
        _settings.Save();
        // A live engine takes the limits at once; one built later reads them from the settings.
        _engine.Current?.UpdateLimitBandwidth(Current.LimitBandwidth, Current.UploadLimit, Current.DownloadLimit, Current.LimitBandwidthS3, Current.UploadLimitS3, Current.DownloadLimitS3);
        OnPropertyChanged(name);
        if (alsoChanged is not null)
            OnPropertyChanged(alsoChanged);
    }
}
