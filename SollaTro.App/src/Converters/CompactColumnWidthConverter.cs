/*
 * Turns a compact-layout flag and a comma-separated parameter into a grid column width for one-way
 * bindings.
 */
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

/// <summary>The parameter "wide,compact" gives the column width for the normal and the compact layout.</summary>
public sealed class CompactColumnWidthConverter : IValueConverter
{
    public static readonly CompactColumnWidthConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A missing parameter acts as "0", giving width 0.
        var widths = (parameter as string ?? "0").Split(',');
        // Example: parameter "240,48" gives 48 for true and 240 for false; with only "240", true
        // also gives 240.
        var text = value is true && widths.Length > 1 ? widths[1] : widths[0];
        // Text that does not parse, such as "auto", gives 0; the invariant culture fixes the
        // decimal point as '.'.
        return new GridLength(double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var width) ? width : 0);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
