/*
 * Formats the first binding value into a localized template whose key is the converter parameter.
 * Without a key, the value passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Converters;

public sealed class LocalizedFormatConverter : IMultiValueConverter
{
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (parameter is not string key || string.IsNullOrEmpty(key))
            return values.Count > 0 ? values[0] : null;

        var format = LocalizationService.Instance[key];
        var value = values.Count > 0 ? values[0] : null;
        // Unset values become null, which is then formatted as an empty string.
        if (value is UnsetValueType || Equals(value, AvaloniaProperty.UnsetValue))
            value = null;

        try
        {
            return string.Format(format, value ?? string.Empty);
        }
        catch (FormatException)
        {
            // A malformed template, or one that references more arguments than the single value
            // supplied, comes back as its raw text.
            return format;
        }
    }
}
