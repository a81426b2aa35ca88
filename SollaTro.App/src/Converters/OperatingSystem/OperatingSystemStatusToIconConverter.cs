/*
 * Picks an operating-system icon resource from a bound OS name and machine status, using the
 * disabled variant when the status is Off, Saved or OffForClone. Names are tested in order. A name
 * containing "11" gets the Windows 11 icon, then names starting with Windows or Ubuntu, ignoring
 * case, get their own icons. Anything else, including an empty or missing name, falls back to the
 * Windows icon.
 */
using Avalonia.Data.Converters;
using SollaTro.Core.Enums.Rental;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SollaTro.App.Converters.OperatingSystem
{
    public sealed class OperatingSystemStatusToIconConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            var osName = values.Count > 0 ? values[0] as string ?? string.Empty : string.Empty;
            // A missing or non-status second value leaves the status null, and a null status
            // counts as enabled.
            var status = values.Count > 1 && values[1] is MachineStatus value ? value : (MachineStatus?)null;
            var disabled = status is MachineStatus.Off or MachineStatus.Saved or MachineStatus.OffForClone;
            // The "11" test runs first over the whole name, so "Windows 11 Pro" matches here
            // before the Windows prefix test is reached.
            var resourceKey = osName.Contains("11", StringComparison.Ordinal)
                ? disabled
                    ? "IconWindows11OSDisable"
                    : "IconWindows11OS"
                : osName.StartsWith("Windows", StringComparison.OrdinalIgnoreCase)
                    ? disabled
                        ? "IconWindowsOSDisable"
                        : "IconWindowsOS"
                    : osName.StartsWith("Ubuntu", StringComparison.OrdinalIgnoreCase)
                        ? disabled
                            ? "IconUbuntuOSDisable"
                            : "IconUbuntuOS"
                        : disabled
                            ? "IconWindowsOSDisable"
                            : "IconWindowsOS";

            var application = Avalonia.Application.Current;
            // Returns null when there is no application or the current theme variant lacks the
            // key.
            if (application is null || !application.TryGetResource(resourceKey, application.ActualThemeVariant, out var resource))
            {
                return null;
            }

            return resource;
        }
    }
}
