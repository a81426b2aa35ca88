using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace SollaTro.App.Converters;

/// <summary>A context-menu entry that starts a group gets the theme's border colour on its top edge.</summary>
public sealed class BoolToSeparatorBorderBrushConverter : IValueConverter
{
    public static readonly BoolToSeparatorBorderBrushConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is true && Application.Current is { } app && app.TryGetResource("BorderMainColor", app.ActualThemeVariant, out var brush)
            ? brush as IBrush ?? Brushes.Gray
            : Brushes.Transparent;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
