/*
 * Picks the localized unit word for a month count. The value is converted to an int with invariant
 * culture, and null counts as 0. Exactly 1 selects the MONTH key; 0, 2 or any other count selects
 * MONTHS. The result is null while no localization service exists.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Converters;

/// <summary>The unit after a number of months: "month" for one, "months" otherwise.</summary>
public sealed class MonthDurationSuffixConverter : IValueConverter
{
    public static readonly MonthDurationSuffixConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        LocalizationService.Instance?[System.Convert.ToInt32(value ?? 0, CultureInfo.InvariantCulture) == 1 ? "MONTH" : "MONTHS"];

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
