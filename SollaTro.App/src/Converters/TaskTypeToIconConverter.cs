/*
 * Picks the arrow icon for a task row and hands the lookup to ResourceKeyToImageConverter, so
 * theme dictionaries apply and an unknown key gives null. UPLOAD maps to IconArrowUp; any other
 * value, null included, maps to IconArrowDown.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.Core.Enums.Tasks;

namespace SollaTro.App.Converters;

/// <summary>The task row's type icon: upload or download arrow.</summary>
public sealed class TaskTypeToIconConverter : IValueConverter
{
    public static readonly TaskTypeToIconConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => ResourceKeyToImageConverter.Instance.Convert(value is TypeTaskEnum.UPLOAD ? "IconArrowUp" : "IconArrowDown", targetType, parameter, culture);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
