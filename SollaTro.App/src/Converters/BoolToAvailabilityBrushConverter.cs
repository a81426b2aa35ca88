using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace SollaTro.App.Converters;

/// <summary>
/// Maps a bool availability/health indicator to a theme pill brush: true →
/// GreenBrush, false → RedBrush. Resolved from the active application
/// resources at each call; falls back to the default green/red brushes when
/// the resource is missing.
/// </summary>
public sealed class BoolToAvailabilityBrushConverter : IValueConverter
{
    public static readonly BoolToAvailabilityBrushConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Anything but a boxed true, including null or an unset value, counts as unavailable and
        // gets the red brush.
        var isAvailable = value is true;
        var key = isAvailable ? "GreenBrush" : "RedBrush";

        if (Application.Current is { } app
            && app.TryGetResource(key, out var resource)
            && resource is IBrush brush)
        {
            return brush;
        }

        // Used when there is no running application or the key resolves to something other than a
        // brush.
        return isAvailable ? Brushes.Green : Brushes.Red;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
