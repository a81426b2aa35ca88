using System;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace SollaTro.App.Converters.Machine;

/// <summary>
/// Maps the rental confirm-dialog warning flag to a banner text brush —
/// RedBrush when the flag is true, OrangeBrush otherwise, falling back to
/// plain red / orange when the resource is missing.
/// </summary>
public sealed class BoolToRentalWarningBrushConverter : IValueConverter
{
    public static readonly BoolToRentalWarningBrushConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only a boxed true selects red. Null and non-bool values select orange.
        var key = value is bool b && b ? "RedBrush" : "OrangeBrush";

        // Falls back to a built-in brush when the resource is missing or is not a brush. The
        // fallback rechecks the value with the same true test, so it stays consistent with the
        // key.
        return Avalonia.Application.Current is { } app
            && app.TryGetResource(key, out var brush)
               && brush is IBrush ib ? ib
            : value is bool hard && hard ? Brushes.Red : Brushes.Orange;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
