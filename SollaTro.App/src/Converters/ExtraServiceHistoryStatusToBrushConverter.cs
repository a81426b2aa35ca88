using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace SollaTro.App.Converters;

/// <summary>
/// An extra-service status (1 pending, 2 in progress, 3 approved, 4 rejected, 5 closed) as its
/// theme brush; the parameter "Background" gives the badge fill (the light variant) instead of
/// the text brush. The second value (the theme version) only re-runs the conversion.
/// </summary>
public sealed class ExtraServiceHistoryStatusToBrushConverter : IMultiValueConverter
{
    public static readonly ExtraServiceHistoryStatusToBrushConverter Instance = new();

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        var key = (values.Count > 0 ? values[0] : null) switch
        {
            1 or 2 => "OrangeBrush",
            3 => "GreenBrush",
            4 => "RedBrush",
            _ => "TextSecondColorBrush",
        };
        if (Application.Current?.TryGetResource(key, Application.Current.ActualThemeVariant, out var value) != true || value is not ISolidColorBrush brush)
            return null;
        return Equals(parameter, "Background") ? new SolidColorBrush(brush.Color, 0.12) : brush;
    }
}
