/*
 * Picks a drive icon from a breadcrumb trail using only the first item's name. A name starting
 * with "INPUT" or "OUTPUT" selects the matching drive image, any other name selects the generic
 * drive icon, and a missing resource gives null.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using SollaTro.Core.Dto.Content;

namespace SollaTro.App.Converters;

public sealed class BreadcrumbDriveToIconConverter : IValueConverter
{
    public static readonly BreadcrumbDriveToIconConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var items = value as IEnumerable;
        // Every element must be a BreadcrumbItemDto, because Cast throws on any other type. A null
        // or empty trail gives an empty name and so the generic icon.
        var currentFolder = items?.Cast<BreadcrumbItemDto>().FirstOrDefault()?.Name ?? string.Empty;

        // The prefix match is ordinal and case-sensitive, so "input-1" falls through to
        // "IconWindowsDrive".
        var resourceKey = currentFolder.StartsWith("INPUT", StringComparison.Ordinal)
            ? "ImageExtensionInputDrive"
            : currentFolder.StartsWith("OUTPUT", StringComparison.Ordinal)
                ? "ImageExtensionOutputDrive"
                : "IconWindowsDrive";

        return Application.Current?.TryGetResource(resourceKey, out var icon) == true
            ? icon
            : null;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
