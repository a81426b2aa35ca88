/*
 * Turns a flag into a horizontal alignment for one-way bindings through the shared Instance.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Layout;

namespace SollaTro.App.Converters;

/// <summary>True aligns right (the user's own chat messages), false aligns left.</summary>
public sealed class BoolToHorizontalAlignmentConverter : IValueConverter
{
    public static readonly BoolToHorizontalAlignmentConverter Instance = new();

    /// <summary>
    /// Only a boxed true matches; false, null or a non-bool value all give Left.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? HorizontalAlignment.Right : HorizontalAlignment.Left;

    /// <summary>
    /// Throws, so any binding using this converter must be one-way.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
