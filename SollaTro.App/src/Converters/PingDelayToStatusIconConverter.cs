using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace SollaTro.App.Converters;

/// <summary>
/// Maps a gateway round-trip delay (ms) to the 0–5 colored-bars status icon used in
/// the top nav bar: lower delay → more filled bars → better signal. Bind a non-negative
/// millisecond count; an empty/negative delay resolves to 0 bars (weakest state).
/// Thresholds: 150, 200, 250, 300.
/// </summary>
public sealed class PingDelayToStatusIconConverter : IValueConverter
{
    public static readonly PingDelayToStatusIconConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only a boxed long counts; an int, a null or a negative value all become -1 and show the
        // zero-bar icon.
        long delay = value is long ms && ms >= 0 ? ms : -1;

        if (delay < 0) return LookupIcon("IconGatewayStatus0");

        // Arms are checked in order, so each bound is exclusive. For example 149 gives 5 bars, 150
        // gives 4 and 300 or more gives 1.
        string key = delay switch
        {
            < 150 => "IconGatewayStatus5",
            < 200 => "IconGatewayStatus4",
            < 250 => "IconGatewayStatus3",
            < 300 => "IconGatewayStatus2",
            _     => "IconGatewayStatus1"
        };
        return LookupIcon(key);
    }

    /// <summary>
    /// This lookup passes no theme variant, unlike the other converters here.
    /// </summary>
    private static object? LookupIcon(string key) =>
        Application.Current is { } app
        && app.TryGetResource(key, out var icon) ? icon : null;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
