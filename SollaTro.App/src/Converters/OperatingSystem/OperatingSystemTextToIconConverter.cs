/*
 * Single-value form of the OS icon choice, with no disabled state. A name containing "11" gets the
 * Windows 11 icon, and names starting with Windows or Ubuntu, ignoring case, get their own icons.
 * Everything else, including null, gets the Windows icon. The resource comes from the application
 * under its current theme variant, and converting back throws.
 */
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace SollaTro.App.Converters.OperatingSystem
{
    public sealed class OperatingSystemTextToIconConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var osName = value as string ?? string.Empty;
            var resourceKey = osName.Contains("11", StringComparison.Ordinal)
                ? "IconWindows11OS"
                : osName.StartsWith("Windows", StringComparison.OrdinalIgnoreCase)
                    ? "IconWindowsOS"
                    : osName.StartsWith("Ubuntu", StringComparison.OrdinalIgnoreCase)
                        ? "IconUbuntuOS"
                        : "IconWindowsOS";

            var application = Avalonia.Application.Current;
            // Returns null when there is no running application or the theme has no resource under
            // the key.
            if (application is null || !application.TryGetResource(resourceKey, application.ActualThemeVariant, out var resource))
            {
                return null;
            }

            return resource;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
