using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using TalbeMex.Core;

namespace SollaTro.App.Converters;

/// <summary>
/// Converts DateTime to a human-readable string. Optional culture control:
/// <list type="bullet">
/// <item><description>Default (no parameter): interprets the value as UTC, converts to local time, formats with the
/// current culture.</description></item>
/// <item><description><c>parameter="local:YYYY-MM-dd hh:mm"</c>: treats the value as already local and formats with the
/// current culture (<see cref="CultureInfo.CurrentCulture"/>) without converting.</description></item>
/// </list>
/// </summary>
public sealed class DatetimeToReadFormatConverter : IValueConverter, IMultiValueConverter
{
    public static readonly DatetimeToReadFormatConverter Instance = new();

    /// <summary>Default template: display as <c>MMM dd yyyy hh:mm tt</c> (e.g. <c>Jan 01 2024 02:53 PM</c>).</summary>
    public const string DefaultFormat = "MMM dd yyyy hh:mm tt";

    /// <summary>
    /// The multi-binding form uses only the first value; other bindings just trigger refreshes.
    /// </summary>
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        => Convert(values.Count > 0 ? values[0] : null, targetType, parameter, culture);

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // An offset is normalised to UTC first so the default path converts it to local time like
        // a UTC DateTime.
        if (value is DateTimeOffset ofs)
            value = ofs.UtcDateTime;

        if (value is not DateTime dt)
            return null;

        var format = DefaultFormat;
        var convertFromUtc = true;

        // A parameter without the "local:" prefix replaces the format but still converts from UTC.
        if (parameter is string p && p.Length > 0)
        {
            if (p.StartsWith("local:", StringComparison.Ordinal))
            {
                convertFromUtc = false;
                // Everything after the prefix is the format, e.g. "local:yyyy-MM-dd" formats with
                // "yyyy-MM-dd".
                format = p["local:".Length..];
            }
            else
            {
                format = p;
            }
        }

        // Treat the value as UTC before converting it to local time.
        var dateValue = convertFromUtc ? UtcJson.AsUtc(dt).ToLocalTime() : dt;

        // The binding culture argument is ignored; output always follows
        // CultureInfo.CurrentCulture.
        var cultureInfo = CultureInfo.CurrentCulture;
        return dateValue.ToString(format, cultureInfo);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
