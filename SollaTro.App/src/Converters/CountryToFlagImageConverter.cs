/*
 * Turns a country or region string into a flag bitmap. FlagFileName normalises the text to one of
 * the known asset names or "Default". Convert loads that PNG from the app assets only once and
 * keeps it in a static cache shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace SollaTro.App.Converters;

/// <summary>
/// Converte un paese o una region verso l'immagine bandiera disponibile.
/// </summary>
public sealed class CountryToFlagImageConverter : IValueConverter
{
    public static readonly CountryToFlagImageConverter Instance = new();

    private static readonly HashSet<string> KnownCountries = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "Australia",
        "Brazil",
        "Canada",
        "China",
        "France",
        "Germany",
        "Global",
        "India",
        "Indonesia",
        "Ireland",
        "Japan",
        "Korea",
        "Singapore",
        "Sweden",
        "UnitedKingdom",
        "UnitedStates",
        "Vietnam",
        "Spain",
        "SaudiArabia",
        "Taiwan"
    };

    /// <summary>
    /// Aliases are resolved before the known-name check, so each alias target must itself be an
    /// entry of KnownCountries.
    /// </summary>
    private static readonly Dictionary<string, string> CountryAliases = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Seoul"] = "Korea",
        ["South Korea"] = "Korea",
        ["SouthKorea"] = "Korea",
        ["Republic of Korea"] = "Korea",
        ["KR"] = "Korea",
        ["AP-NORTHEAST-2"] = "Korea"
    };

    /// <summary>
    /// Keyed by the resolved file name, so every unknown country shares the single "Default"
    /// bitmap.
    /// </summary>
    private static readonly Dictionary<string, Bitmap> Cache = new(StringComparer.OrdinalIgnoreCase);

    internal static string FlagFileName(string? country)
    {
        if (string.IsNullOrWhiteSpace(country))
            return "Default";

        country = country.Trim();
        // Example: " seoul " trims to "seoul", the case-insensitive alias lookup gives "Korea",
        // and the Korea flag is chosen.
        if (CountryAliases.TryGetValue(country, out var alias))
            country = alias;

        // The lookup is case-insensitive and returns the stored spelling, so "japan" maps to the
        // "Japan" asset name.
        return KnownCountries.TryGetValue(country, out var known)
            ? known
            : "Default";
    }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var fileName = FlagFileName(value as string);

        if (Cache.TryGetValue(fileName, out var cachedBitmap))
            return cachedBitmap;

        using var stream = AssetLoader.Open(new Uri($"avares://SollaTro/Assets/Images/Flags/{fileName}.png"));
        // The bitmap is decoded while the stream is still open; the using declaration disposes the
        // stream when Convert returns.
        var bitmap = new Bitmap(stream);
        Cache[fileName] = bitmap;
        return bitmap;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
