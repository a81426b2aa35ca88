using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

/// <summary>True gives a column of the parameter's width in pixels, false hides it (width 0).</summary>
public sealed class BoolToGridLengthConverter : IValueConverter
{
    public static readonly BoolToGridLengthConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is true && double.TryParse(parameter as string, NumberStyles.Float, CultureInfo.InvariantCulture, out var width)
            ? new GridLength(width)
            : new GridLength(0);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
