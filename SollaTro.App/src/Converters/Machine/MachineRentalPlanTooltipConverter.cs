/*
 * Fills a localized rental-plan tooltip template with two bound times, a start and an end, each
 * shown in local time. Format yields "--" for any value that isn't a DateTime or whose year is 1,
 * which covers default(DateTime).
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineRentalPlanTooltipConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            var from = Format(values.Count > 0 ? values[0] : null);
            var to = Format(values.Count > 1 ? values[1] : null);
            var template = Services.Localization.LocalizationService.Instance["Machine.Common.RentalPlanTooltip"];
            // A template whose placeholders don't fit the two arguments throws FormatException,
            // and the raw template is shown instead.
            try
            {
                return string.Format(template, from, to);
            }
            catch (FormatException)
            {
                return template;
            }
        }

        private static string Format(object? value)
        {
            if (value is not DateTime d || d.Year <= 1)
            {
                return "--";
            }

            var local = TalbeMex.Core.UtcJson.AsUtc(d).ToLocalTime();
            return local.ToString("MMM dd yyyy hh:mm tt", CultureInfo.CurrentCulture);
        }
    }
}
