using System.ComponentModel;
using System.Globalization;
using Microsoft.Extensions.Logging.Abstractions;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Settings;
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
        Assert.Equal("Renew", loc["Machine.Renew.Title"]);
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
    public Task Picking_a_language_persists_it_refreshes_bindings_and_outranks_the_region_default() => Run(() =>
    {
        var settings = new Settings();
        var loc = new LocalizationService(settings, NullLogger<LocalizationService>.Instance);
        var changed = new List<string?>();
        ((INotifyPropertyChanged)loc).PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        loc.SetCulture("xx");
        Assert.Equal("en", loc.CurrentCulture);
        Assert.Empty(changed);

        loc.SetCulture("de");
        Assert.Equal("de", settings.Current.Language);
        Assert.True(settings.Current.LanguageChosenByUser);
        Assert.Equal(1, settings.Saves);
        Assert.Contains(string.Empty, changed);
        Assert.Equal("de-DE", CultureInfo.CurrentCulture.Name);

        loc.ApplyRegionDefault("VN");
        Assert.Equal("de", loc.CurrentCulture);
        Assert.Equal(1, settings.Saves);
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
