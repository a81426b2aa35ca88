/*
 * Formats a whole-second int as hours, minutes and seconds, leaving out leading units that are
 * zero.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

/// <summary>
/// Converts seconds (int) to a human-readable time string.
/// E.g. 3661 → "1h 1m 1s", 90 → "1m 30s", 45 → "45s".
/// </summary>
public sealed class SecondsToTimeDisplayConverter : IValueConverter
{
    public static readonly SecondsToTimeDisplayConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Non-int values, including null, display as an empty string.
        if (value is not int seconds)
            return string.Empty;

        var ts = TimeSpan.FromSeconds(seconds);
        // TotalHours is used rather than Hours, so a span of a day or more keeps all its hours:
        // 90000 gives "25h 0m 0s".
        var hours = (int)ts.TotalHours;
        if (hours > 0)
            return $"{hours}h {ts.Minutes}m {ts.Seconds}s";
        if (ts.Minutes > 0)
            return $"{ts.Minutes}m {ts.Seconds}s";
        return $"{ts.Seconds}s";
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
