using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using TalbeMex.Core;

namespace SollaTro.App.Converters;

/// <summary>Explorer row date cell: local timezone, 12-hour clock with AM/PM (en-style pattern).</summary>
/// <summary>
/// IMultiValueConverter for registry item <see cref="DateTimeOffset"/> / <c>DateCreated</c> / <c>DateModified</c> (single bind first value).
/// IValueConverter forwards to the same implementation (Avalonia first-match wins; multi-bind uses <see cref="Convert(IList{object?},Type,object,CultureInfo)"/>).
/// </summary>
public sealed class UtcToLocalDisplayConverter : IMultiValueConverter, IValueConverter
{
    public static readonly UtcToLocalDisplayConverter Instance = new();

    public const string ExplorerFormat = "MM/dd/yyyy h:mm tt";

    /// <summary>
    /// The multi-binding form uses only the first value and ignores the rest.
    /// </summary>
    public object Convert(IList<object?> values, Type targetType, object parameter, CultureInfo culture)
        => Convert(values.Count > 0 ? values[0] : null, targetType, parameter, culture);

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A DateTimeOffset is normalised to its UTC instant before the shared DateTime path runs,
        // so its offset never shifts the result twice.
        if (value is DateTimeOffset dto)
            value = dto.UtcDateTime;

        if (value is not DateTime raw)
            return string.Empty;

        // A ConverterParameter string overrides the format; a null or empty one falls back to
        // ExplorerFormat.
        var format = parameter as string;
        if (string.IsNullOrEmpty(format))
            format = ExplorerFormat;

        var utc = UtcJson.AsUtc(raw);
        var local = utc.ToLocalTime();
        // The pattern's order is fixed, but CurrentCulture supplies the AM/PM designators and the
        // date separator, so output text varies by culture.
        return local.ToString(format, CultureInfo.CurrentCulture);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
