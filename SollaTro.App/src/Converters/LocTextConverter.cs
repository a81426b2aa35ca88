using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Converters;

/// <summary>
/// Text: the bound value is a localization key. Format: the parameter is the key of a format that
/// the bound value fills.
/// </summary>
public sealed class LocTextConverter : IValueConverter
{
    public enum LocTextMode
    {
        Text,
        Format,
    }

    public LocTextMode Mode { get; set; }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => Mode == LocTextMode.Format
        ? string.Format(LocalizationService.Instance[parameter as string ?? string.Empty], value)
        : value is string key ? LocalizationService.Instance[key] : value;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
