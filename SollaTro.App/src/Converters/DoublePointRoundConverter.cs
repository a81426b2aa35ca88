using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

/// <summary>A point amount cut to two decimals (toward zero), so a balance never shows more than it holds.</summary>
public sealed class DoublePointRoundConverter : IValueConverter
{
    public static readonly DoublePointRoundConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        double d => Math.Round(d, 2, MidpointRounding.ToZero),
        decimal m => Math.Round(m, 2, MidpointRounding.ToZero),
        _ => value,
    };

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
