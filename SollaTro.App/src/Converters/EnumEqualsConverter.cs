using System.Globalization;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

/// <summary>True when an enum value's name is the parameter (or one of its "|"-separated names).</summary>
public sealed class EnumEqualsConverter : IValueConverter
{
    public static readonly EnumEqualsConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is Enum e && parameter is string names
           && names.Split('|').Any(n => Enum.TryParse(e.GetType(), n, out var parsed) && parsed.Equals(e));

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
