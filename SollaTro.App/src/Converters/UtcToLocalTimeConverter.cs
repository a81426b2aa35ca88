/*
 * Shifts a time into the local zone before the binding formats it. A DateTime of Unspecified kind
 * is taken as UTC, and a Local one is left unchanged by ToLocalTime. A DateTimeOffset gives its
 * local DateTime, and any other value passes through as is.
 */
using System.Globalization;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

/// <summary>A UTC time shown in the local time zone (the binding's StringFormat formats it).</summary>
public sealed class UtcToLocalTimeConverter : IValueConverter
{
    public static readonly UtcToLocalTimeConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        DateTime d => DateTime.SpecifyKind(d, d.Kind == DateTimeKind.Unspecified ? DateTimeKind.Utc : d.Kind).ToLocalTime(),
        DateTimeOffset o => o.LocalDateTime,
        _ => value,
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
