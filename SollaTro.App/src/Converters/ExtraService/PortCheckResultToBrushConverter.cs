using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters.ExtraService;

/// <summary>
/// The port check's result as a theme brush: green when every port is free, red otherwise. The
/// second value (the theme version) only re-runs the conversion.
/// </summary>
public sealed class PortCheckResultToBrushConverter : IMultiValueConverter
{
    public static readonly PortCheckResultToBrushConverter Instance = new();

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        var key = values.Count > 0 && values[0] is true ? "GreenBrush" : "RedBrush";
        return Application.Current?.TryGetResource(key, Application.Current.ActualThemeVariant, out var brush) == true ? brush : null;
    }
}
