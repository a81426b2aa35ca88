using System.Globalization;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

/// <summary>True when a star level (the value) reaches the star's number (the parameter, 1 to 5).</summary>
public sealed class StarFilledConverter : IValueConverter
{
    public static readonly StarFilledConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is int level && int.TryParse(parameter?.ToString(), out var star) && level >= star;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
