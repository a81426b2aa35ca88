using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Settings;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels.Main.Settings;
using SollaTro.Core.Entity.Settings;

namespace SollaTro.Tests.Localization;

/// <summary>
/// LocalizationService over the shipped Assets/Localization/en.json, on the headless Avalonia
/// session so avares:// assets load as in the program.
/// </summary>
public sealed class LocalizationServiceTests
{
    private sealed class Settings : ISettingsService
    {
        public SettingsEntity Current { get; } = new();
        public int Saves { get; private set; }
        public void Save() => Saves++;
    }

    /// <summary>
    /// The service sets the process-wide culture; it is put back so other tests format as before.
    /// </summary>
    private static Task Run(Action test) => HeadlessApp.Run(() =>
    {
        var saved = (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture,
            CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        try { test(); }
        finally
        {
            (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture,
                CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = saved;
        }
    });

    [Fact]
    public Task A_culture_without_its_own_text_shows_English_and_every_named_string_resolves() => Run(() =>
    {
        var settings = new Settings();
        settings.Current.Language = "ko";
        var loc = new LocalizationService(settings, NullLogger<LocalizationService>.Instance);

        Assert.Equal("ko", loc.CurrentCulture);
        Assert.Same(loc, LocalizationService.Instance);
        Assert.Equal("The renewal could not be saved.", loc["Machine.Renew.SaveFailed"]);
        Assert.Equal("No.Such.Key", loc["No.Such.Key"]);

        // A named string the views bind that finds no text shows its dotted key instead.
        var unresolved = typeof(LocalizationService).GetProperties()
            .Where(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0)
            .Where(p => p.Name is not (nameof(LocalizationService.CurrentCulture) or "CurrentLanguage" or "CurrentLanguageCode" or "CurrentLocale"))
            .Select(p => (p.Name, Text: (string)p.GetValue(loc)!))
            .Where(p => System.Text.RegularExpressions.Regex.IsMatch(p.Text, @"^[A-Za-z]\w*(\.\w+)+$"))
            .ToList();
        Assert.Empty(unresolved);
    });

    [Fact]
    public Task German_from_the_General_tab_gives_the_renew_dialog_its_German_text() => Run(() =>
    {
        var services = global::SollaTro.App.App.BuildServices(new WindowChromeService());
        var general = services.GetRequiredService<GeneralSettingsViewModel>();
        general.SelectedLanguageCode = "de";
        try
        {
            // The renew dialog's view binds these keys on LocalizationService.Instance.
            var loc = services.GetRequiredService<LocalizationService>();
            Assert.Equal("Verlängerung", loc["Machine.Renew.Title"]);
            Assert.Equal("Nicht ausreichender Betrag", loc["Machine.Renew.NotEnough"]);
            // Keys the German file lacks show English.
            Assert.Equal("The renewal could not be saved.", loc["Machine.Renew.SaveFailed"]);
        }
        finally
        {
            // The choice is saved; English is put back for the next composition.
            general.SelectedLanguageCode = "en";
        }
    });

    [Fact]
    public Task The_region_default_applies_until_the_user_picks_a_language() => Run(() =>
    {
        var settings = new Settings();
        var loc = new LocalizationService(settings, NullLogger<LocalizationService>.Instance);

        loc.ApplyRegionDefault("KOR");
        Assert.Equal("ko", loc.CurrentCulture);
        Assert.False(settings.Current.LanguageChosenByUser);

        loc.ApplyRegionDefault("MX");
        Assert.Equal("en", loc.CurrentCulture);
        Assert.Equal("en", settings.Current.Language);
    });
}
