using System.Collections.Generic;
using System.ComponentModel;

namespace SollaTro.App.Services.Localization;

public interface ILocalizationService : INotifyPropertyChanged
{
    /// <summary>
    /// XAML reads text through this indexer, so a culture change has to raise PropertyChanged for
    /// it or bound text stays stale.
    /// </summary>
    string this[string key] { get; }  // ← หัวใจ — XAML ผูกตรงนี้

    string CurrentCulture { get; }

    IReadOnlyList<LocaleOption> AvailableCultures { get; }

    void SetCulture(string culture);

    /// <summary>
    /// Default-locale recommendation from the connection's country/region code. Applies ONLY when the user
    /// hasn't explicitly chosen a language.
    /// </summary>
    void ApplyRegionDefault(string countryOrRegion);
}
