/*
 * Colours a size given in bytes green, orange or red by whole gigabytes, taking the brush from the
 * running theme. A value that is not a long, or a brush that is missing, gives null.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

public sealed class ByteToColorVhdxLengthConverter : IValueConverter
{
    public static readonly ByteToColorVhdxLengthConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not long bytes)
            return null;

        // Integer division truncates at each step, so 53,687,091,199 bytes is 49 and green, while
        // 53,687,091,200 bytes is exactly 50 and orange.
        var gb = bytes / 1024 / 1024 / 1024;
        var resourceKey = gb switch
        {
            < 50 => "GreenBrush",
            < 100 => "OrangeBrush",
            _ => "RedBrush"
        };

        // The brushes live in the theme dictionaries: look them up under the running theme.
        return Application.Current?.TryGetResource(resourceKey, Application.Current.ActualThemeVariant, out var brush) == true
            ? brush
            : null;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();

}
