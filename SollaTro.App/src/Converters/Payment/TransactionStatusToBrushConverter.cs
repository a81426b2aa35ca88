using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters.Payment;

/// <summary>
/// Maps a numeric payments transaction status (1=Completed, 2=Pending,
/// 3=Processing, 4=Failed) to a foreground brush — Completed MainColorBrush,
/// Pending SecondColorBrush, Processing OrangeBrush, Failed RedBrush.
/// Unknown/unset values fall back to the secondary text brush.
/// </summary>
public sealed class TransactionStatusToBrushConverter : IMultiValueConverter
{
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        object? status = values.Count > 0 ? values[0] : null;

        // Only a boxed int matches. A long, an enum or a string falls to TextSecondColorBrush even
        // when it holds 1–4.
        var key = status is int s
            ? s switch
            {
                1 => "MainColorBrush",
                2 => "SecondColorBrush",
                3 => "OrangeBrush",
                4 => "RedBrush",
                _ => "TextSecondColorBrush"
            }
            : "TextSecondColorBrush";

        // Null is returned when the app or the brush resource is absent; no hard-coded fallback
        // brush is used.
        return Avalonia.Application.Current is { } app
            && app.TryGetResource(key, app.ActualThemeVariant, out var brush)
            ? brush
            : null;
    }
}
