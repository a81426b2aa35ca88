/*
 * Styles a main-menu row from three binding values: icon key, title and current view name. The row
 * is active when the non-null title equals the current view. The parameter selects which property
 * to produce, and resources are looked up under the running theme variant so that theme
 * dictionaries apply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace SollaTro.App.Converters;

/// <summary>
/// Deriva icona, sfondo, colore testo e peso del carattere per una riga del
/// menu principale dallo stato attivo corrente. Restituisce null quando la
/// risorsa richiesta non e disponibile.
/// </summary>
public sealed class MainMenuActiveStateConverter : IMultiValueConverter
{
    public object? Convert(
        IList<object?> values,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        var iconKey = values[0] as string;
        var title = values[1] as string;
        var currentView = values[2] as string;
        var isActive = title is not null && title == currentView;

        // The ?? applies only to the inactive lookup, so a missing inactive background becomes
        // transparent while a missing selected colour stays null. FontWeight is Normal in both
        // states, and an unknown parameter gives null.
        return (parameter as string) switch
        {
            "Icon" => ResolveIcon(iconKey, isActive),
            "Background" => isActive
                ? ResolveResource("MenuSelectedColor")
                : ResolveResource("BackgroundAppColorBrush")
                    ?? Brushes.Transparent,
            "Foreground" => isActive
                ? ResolveResource("MainColorBrush")
                : ResolveResource("TextProgressBarColorBrush"),
            "FontWeight" => FontWeight.Normal,
            _ => null
        };
    }

    private static IImage? ResolveIcon(string? iconKey, bool isActive)
    {
        if (string.IsNullOrEmpty(iconKey))
            return null;

        // Example: "IconHome" becomes "IconHomeActive" on the active row. A resource that is not
        // an IImage gives null.
        var targetKey = isActive ? iconKey + "Active" : iconKey;
        return ResolveResource(targetKey) as IImage;
    }

    private static object? ResolveResource(string key)
    {
        var app = Application.Current;
        return app is not null && app.TryGetResource(key, app.ActualThemeVariant, out var resource)
            ? resource
            : null;
    }
}
