/*
 * Translates the key in the first binding value through LocalizationService, returning a null or
 * empty key unchanged. At least one binding is required, since the list is indexed directly.
 */
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Converters;

public sealed class LocalizationKeyConverter : IMultiValueConverter
{
    public static LocalizationKeyConverter Instance { get; } = new();

    public object? Convert(IList<object?> values, System.Type targetType, object? parameter, CultureInfo culture)
    {
        var key = values[0] as string;
        return string.IsNullOrEmpty(key) ? key : LocalizationService.Instance[key];
    }
}
