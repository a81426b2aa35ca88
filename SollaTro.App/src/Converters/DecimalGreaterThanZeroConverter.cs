/*
 * Tells whether a decimal or double is above zero, and any other type, including null or int,
 * counts as false. The parameter "Invert", matched case-insensitively, flips the result, so null
 * with "Invert" gives true.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

public sealed class DecimalGreaterThanZeroConverter : IValueConverter
{
    public static readonly DecimalGreaterThanZeroConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var isGreaterThanZero = value switch
        {
            decimal decimalValue => decimalValue > 0m,
            double doubleValue => doubleValue > 0d,
            _ => false
        };

        return string.Equals(parameter as string, "Invert", StringComparison.OrdinalIgnoreCase)
            ? !isGreaterThanZero
            : isGreaterThanZero;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
