/*
 * Chooses the text shown while a machine shuts down. Index 0 is the backend progress, index 1 a
 * view-model progress, and index 3 a bool flag that defers the shutdown command. The chosen
 * progress fills a localized percent format, or the plain shutting-down label is shown.
 */
using Avalonia.Data.Converters;
using System;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineShuttingDownStatusTextConverter : IMultiValueConverter
    {
        public object? Convert(System.Collections.Generic.IList<object?> values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count < 1)
            {
                return null;
            }

            var loc = Services.Localization.LocalizationService.Instance;
            var backendProgress = ToInt(values[0]);
            var vmProgress = values.Count > 1 ? ToInt(values[1]) : 0;
            // With fewer than four values, or a non-bool at index 3, the flag counts as false.
            var deferCommandShutdown = values.Count > 3 && values[3] is bool defer && defer;

            // With the flag set, the backend value is used as is. Otherwise a positive backend
            // value wins, then a view-model value strictly between 0 and 100. For example, backend
            // 0 with view model 35 gives 35, and backend 0 with view model 100 gives 0.
            var snapshotProgress = deferCommandShutdown
                ? backendProgress
                : (backendProgress > 0
                    ? backendProgress
                    : (vmProgress > 0 && vmProgress < 100 ? vmProgress : 0));

            // When the flag is set, the percent format is shown even for 0 or below.
            if (!deferCommandShutdown && snapshotProgress <= 0)
            {
                return loc["Machine.List.ShuttingDown"];
            }

            return string.Format(culture, loc["Machine.List.ShuttingDownPercentFormat"], snapshotProgress);
        }

        private static int ToInt(object? value, int fallback = 0)
        {
            // Unlike the creating-status ToInt, this one also accepts short and byte.
            return value switch
            {
                null => fallback,
                int i => i,
                long l => (int)l,
                short s => s,
                byte b => b,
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
