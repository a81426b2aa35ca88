using System.Globalization;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

/// <summary>A point amount (decimal or double) as text with two decimals and group separators; empty for no value.</summary>
public sealed class Decimal2IRPointConverter : IValueConverter
{
    public static readonly Decimal2IRPointConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        decimal d => d.ToString("N2", culture),
        double d => d.ToString("N2", culture),
        _ => string.Empty,
    };

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
