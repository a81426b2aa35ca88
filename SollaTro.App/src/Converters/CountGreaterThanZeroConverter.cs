/*
 * Turns a collection or an int count into a bool for one-way bindings.
 */
using System.Collections;
using System.Globalization;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

/// <summary>True when a collection (or a number) holds more than zero.</summary>
public sealed class CountGreaterThanZeroConverter : IValueConverter
{
    public static readonly CountGreaterThanZeroConverter Instance = new();

    /// <summary>
    /// Only non-generic ICollection and int are checked: a List of 3 items gives true, int 0 gives
    /// false, and null, a long or a plain IEnumerable give false.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        ICollection c => c.Count > 0,
        int n => n > 0,
        _ => false,
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
