/*
 * Turns two bound progress values into the text shown while a machine is being created. The larger
 * of the two, as a whole number, fills a localized percent format, and a result of zero or below
 * falls back to the plain localized creating label. Both values pass through ToInt, which accepts
 * several numeric types or parseable text.
 */
using Avalonia.Data.Converters;
using System;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineCreatingStatusTextConverter : IMultiValueConverter
    {
        public object? Convert(System.Collections.Generic.IList<object?> values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count < 2)
            {
                return null;
            }

            var loc = Services.Localization.LocalizationService.Instance;
            var snapshot = ToInt(values[0]);
            // When the second value is missing or can't be parsed, it falls back to the first, so
            // values (40, null) still give 40 percent.
            var m365 = ToInt(values[1], snapshot);

            var percent = Math.Max(snapshot, m365);
            if (percent <= 0)
            {
                return loc["Machine.List.CreatingText"];
            }

            return string.Format(culture, loc["Machine.List.CreatingPercentFormat"], percent);
        }

        private static int ToInt(object? value, int fallback = 0)
        {
            // The long and decimal casts truncate, while double and float are rounded with
            // Math.Round's default to-even rule, so 2.5 becomes 2.
            return value switch
            {
                null => fallback,
                int i => i,
                long l => (int)l,
                decimal d => (int)d,
                double d => (int)Math.Round(d),
                float d => (int)Math.Round(d),
                _ => int.TryParse(System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var parsed)
                    ? parsed
                    : fallback,
            };
        }
    }
}
