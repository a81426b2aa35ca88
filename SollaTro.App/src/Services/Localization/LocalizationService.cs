using SollaTro.App.Services.Settings;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace SollaTro.App.Services.Localization;

/// <summary>
/// A picker option. <paramref name="Code"/> is the culture code persisted in
/// AppSettings; <paramref name="DisplayName"/> is the culture's own name for
/// itself (so a user who can't read the current UI can still find their
/// language); <paramref name="FlagCountry"/> picks the flag asset.
/// </summary>
public sealed record LocaleOption(string Code, string DisplayName, string FlagCountry);

/// <summary>
/// Loads every shipped culture's strings once at construction and keeps date and number formatting
/// in step with the chosen language. Raises PropertyChanged only from SetCulture and
/// ApplyRegionDefault.
/// </summary>
public sealed partial class LocalizationService : ILocalizationService, System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Registration order is also the order the picker shows.
    /// </summary>
    private static readonly IReadOnlyList<LocaleOption> SupportedCultures =
    [
        new("en",    "English",    "UnitedStates"),
        new("vi",    "Tiếng Việt", "Vietnam"),
        new("ko",    "한국어",      "Korea"),
        new("ja",    "日本語",      "Japan"),
        new("de",    "Deutsch",    "Germany"),
        new("fr",    "Français",   "France"),
        new("pt",    "Português",  "Brazil"),
        new("es",    "Español",    "Spain"),
        new("ar",    "العربية",    "SaudiArabia"),
        new("zh-TW", "繁體中文",    "Taiwan"),
    ];

    /// <summary>
    /// Country codes (ISO 3166-1 alpha-2 and alpha-3) that get the Arabic UI
    /// as a region default.
    /// </summary>
    private static readonly HashSet<string> ArabicRegions = new(StringComparer.OrdinalIgnoreCase)
    {
        "AE", "ARE", "BH", "BHR", "DJ", "DJI", "DZ", "DZA", "EG", "EGY",
        "IQ", "IRQ", "JO", "JOR", "KM", "COM", "KW", "KWT", "LB", "LBN",
        "LY", "LBY", "MA", "MAR", "MR", "MRT", "OM", "OMN", "PS", "PSE",
        "QA", "QAT", "SA", "SAU", "SD", "SDN", "SO", "SOM", "SY", "SYR",
        "TN", "TUN", "YE", "YEM",
    };

    private readonly ISettingsService _settings;
    private readonly ILogger<LocalizationService> _logger;
    private readonly Dictionary<string, Dictionary<string, string>> _stringsByCulture = [];

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    public LocalizationService(ISettingsService settings, ILogger<LocalizationService> logger)
    {
        _settings = settings;
        _logger = logger;

        // Every shipped code gets a dictionary, even an empty one when its asset fails to load.
        // That culture then stays selectable and every lookup falls back to English.
        foreach (var culture in SupportedCultures)
            _stringsByCulture[culture.Code] = LoadCulture(culture.Code);

        // A persisted culture we don't ship anymore (renamed/retired) ->
        // English, same as an unknown key would resolve to.
        CurrentCulture = _stringsByCulture.ContainsKey(settings.Current.Language)
            ? settings.Current.Language
            : "en";

        ApplyThreadCulture(CurrentCulture);
        // Set last, so it only exposes a fully initialised service. Each new construction replaces
        // the previous instance.
        Instance = this;
    }

    public string CurrentCulture { get; private set; }

    public IReadOnlyList<LocaleOption> AvailableCultures => SupportedCultures;

    // Last constructed instance, for code that has no constructor injection.
    public static LocalizationService? Instance { get; private set; }

    public string this[string key]
    {
        get
        {
            // Fallback order: current culture -> English -> key.
            if (_stringsByCulture.TryGetValue(CurrentCulture, out var current)
                && current.TryGetValue(key, out var value))
                return value;

            if (_stringsByCulture.TryGetValue("en", out var fallback)
                && fallback.TryGetValue(key, out var englishValue))
            {
                if (CurrentCulture != "en")
                    _logger.LogWarning("Localization: missing key '{Key}' for culture '{Culture}', falling back to English", key, CurrentCulture);
                return englishValue;
            }

            _logger.LogWarning("Localization: missing key '{Key}' in every culture", key);
            return key;
        }
    }

    public void SetCulture(string culture)
    {
        // Re-picking the active language returns before LanguageChosenByUser is latched. A later
        // region default can therefore still replace it.
        if (string.IsNullOrEmpty(culture) || culture == CurrentCulture)
            return;

        // Ignore codes we don't ship.
        if (!_stringsByCulture.ContainsKey(culture))
            return;

        // Thread formatting is switched before the save and notifications, so rebinding handlers
        // read dates and numbers in the new culture.
        CurrentCulture = culture;
        ApplyThreadCulture(culture);
        _settings.Current.Language = culture;
        _settings.Current.LanguageChosenByUser = true;
        _settings.Save();

        // CurrentCulture notifies for named-property bindings; the empty
        // property name invalidates every indexer binding on this service.
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(CurrentCulture)));
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
    }

    /// <summary>
    /// Default culture keyed off a country or region code. Does nothing once
    /// the user has picked a language themselves.
    /// </summary>
    public void ApplyRegionDefault(string countryOrRegion)
    {
        if (_settings.Current.LanguageChosenByUser)
            return;

        var culture = CultureForRegion(countryOrRegion);
        // Only codes outside SupportedCultures fall to "en" here. A shipped culture whose file
        // failed to load still has a dictionary and is kept.
        if (!_stringsByCulture.ContainsKey(culture))
            culture = "en";

        // Skips only when both the live and the persisted value already match. Example: settings
        // hold a retired code and the constructor fell back to "en"; region "US" still writes "en"
        // back.
        if (string.Equals(culture, CurrentCulture, StringComparison.Ordinal)
            && string.Equals(_settings.Current.Language, culture, StringComparison.Ordinal))
            return;

        CurrentCulture = culture;
        ApplyThreadCulture(culture);

        // Unlike SetCulture, this default doesn't latch LanguageChosenByUser,
        // so a later region default can still correct an earlier guess.
        _settings.Current.Language = culture;
        _settings.Save();

        // Same dual notification as SetCulture above.
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(CurrentCulture)));
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
    }

    /// <summary>
    /// Maps a country code (alpha-2 or alpha-3) to a shipped culture code.
    /// </summary>
    public static string CultureForRegion(string? countryOrRegion)
    {
        // Null, empty or whitespace input gives "en".
        if (string.IsNullOrWhiteSpace(countryOrRegion))
            return "en";

        // Matching ignores case, so " kor " maps to "ko".
        var code = countryOrRegion.Trim();

        if (code.Equals("VN", StringComparison.OrdinalIgnoreCase)
            || code.Equals("VNM", StringComparison.OrdinalIgnoreCase))
            return "vi";

        if (code.Equals("KR", StringComparison.OrdinalIgnoreCase)
            || code.Equals("KOR", StringComparison.OrdinalIgnoreCase))
            return "ko";

        if (code.Equals("JP", StringComparison.OrdinalIgnoreCase)
            || code.Equals("JPN", StringComparison.OrdinalIgnoreCase))
            return "ja";

        if (code.Equals("DE", StringComparison.OrdinalIgnoreCase)
            || code.Equals("DEU", StringComparison.OrdinalIgnoreCase))
            return "de";

        if (code.Equals("FR", StringComparison.OrdinalIgnoreCase)
            || code.Equals("FRA", StringComparison.OrdinalIgnoreCase))
            return "fr";

        // Only Brazil maps to "pt"; "PT" and "PRT" are unmapped and get "en".
        if (code.Equals("BR", StringComparison.OrdinalIgnoreCase)
            || code.Equals("BRA", StringComparison.OrdinalIgnoreCase))
            return "pt";

        // Only Spain maps to "es"; for example "MX" gets "en".
        if (code.Equals("ES", StringComparison.OrdinalIgnoreCase)
            || code.Equals("ESP", StringComparison.OrdinalIgnoreCase))
            return "es";

        if (code.Equals("TW", StringComparison.OrdinalIgnoreCase)
            || code.Equals("TWN", StringComparison.OrdinalIgnoreCase))
            return "zh-TW";

        if (ArabicRegions.Contains(code))
            return "ar";

        return "en";
    }

    private Dictionary<string, string> LoadCulture(string code)
    {
        try
        {
            // A missing or unreadable asset throws and is caught below, leaving that culture
            // empty.
            using var stream = Avalonia.Platform.AssetLoader.Open(new Uri($"avares://SollaTro/Assets/Localization/{code}.json"));
            using var reader = new StreamReader(stream);
            // A file whose whole body is JSON null deserializes to null, so it becomes an empty
            // dictionary.
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd()) ?? [];
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Localization: failed to load culture '{Culture}'", code);
            return [];
        }
    }

    /// <summary>
    /// Process-wide: the DefaultThread values apply to threads with no explicit culture, and the
    /// Current values apply to the calling thread. An unmapped code formats as en-US.
    /// </summary>
    private static void ApplyThreadCulture(string culture)
    {
        // Map each shipped culture to a regional culture so date and number
        // formatting follow the chosen language.
        var regional = culture switch
        {
            "vi" => "vi-VN",
            "ko" => "ko-KR",
            "ja" => "ja-JP",
            "de" => "de-DE",
            "fr" => "fr-FR",
            "pt" => "pt-BR",
            "es" => "es-ES",
            "ar" => "ar-SA",
            "zh-TW" => "zh-TW",
            _ => "en-US",
        };

        var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(regional);
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
        System.Globalization.CultureInfo.CurrentCulture = cultureInfo;
        System.Globalization.CultureInfo.CurrentUICulture = cultureInfo;
    }
}
