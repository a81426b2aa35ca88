/*
 * Turns a UTC DateTime into a localized relative-time phrase for both single and multi bindings,
 * reading only the first value in the multi case. Format measures the gap from now and picks a
 * bucket by its absolute length in seconds. It then fetches the phrase from LocalizationService,
 * inserting a count where the bucket needs one. Input that is not a DateTime gives the "none"
 * phrase.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Converters;

/// <summary>
/// Converte un DateTime UTC in un testo tipo "x fa", con etichette localizzate.
/// </summary>
public sealed class DateTimeToTimeAgoConverter : IValueConverter, IMultiValueConverter
{
    public static readonly DateTimeToTimeAgoConverter Instance = new();

    /// <summary>
    /// Sizes in seconds used as switch thresholds; a month is counted as 30 days, so twelve months
    /// is 360 days.
    /// </summary>
    private const int Second = 1;
    private const int Minute = 60 * Second;
    private const int Hour = 60 * Minute;
    private const int Day = 24 * Hour;
    private const int Month = 30 * Day;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => Format(value);

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        => Format(values.Count > 0 ? values[0] : null);

    private static object? Format(object? value)
    {
        if (value is not DateTime dt)
            return Text("TimeAgo.None");

        var dtSpan = new TimeSpan(DateTime.UtcNow.Ticks - dt.Ticks);

        var delta = Math.Abs(dtSpan.TotalSeconds);

        // Example: a gap of 100 days is 8,640,000 seconds. That is past 30 days but under 12
        // months (31,104,000 s), so months is 3 and the Months phrase receives 3.
        return delta switch
        {
            < 1 * Minute => dtSpan.Seconds == 1
                ? Text("TimeAgo.OneSecond")
                : Count("TimeAgo.Seconds", dtSpan.Seconds),
            < 2 * Minute => Text("TimeAgo.OneMinute"),
            < 45 * Minute => Count("TimeAgo.Minutes", dtSpan.Minutes),
            < 90 * Minute => Text("TimeAgo.OneHour"),
            < 24 * Hour => Count("TimeAgo.Hours", dtSpan.Hours),
            < 48 * Hour => Text("TimeAgo.Yesterday"),
            < 30 * Day => Count("TimeAgo.Days", dtSpan.Days),
            < 12 * Month => (dtSpan.Days / 30) is var months && months > 1
                ? Count("TimeAgo.Months", (int)Math.Floor(dtSpan.Days / 30.0))
                : Text("TimeAgo.OneMonth"),
            _ => (dtSpan.Days / 365) switch
            {
                > 1 => Count("TimeAgo.Years", (int)Math.Floor(dtSpan.Days / 365.0)),
                _ => Text("TimeAgo.OneYear")
            }
        };
    }

    private static string Text(string key) => LocalizationService.Instance[key];

    /// <summary>
    /// The localized text is a composite format string whose {0} receives the count.
    /// </summary>
    private static string Count(string key, int count) => string.Format(Text(key), count);

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
