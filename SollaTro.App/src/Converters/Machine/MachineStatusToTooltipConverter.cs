/*
 * Wraps the localized status label from MachineStatusToLabelConverter.KeyFor in a localized
 * tooltip format, with the label as the format's only argument. A missing or non-status first
 * value reads as Off.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineStatusToTooltipConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            var status = values.Count > 0 ? values[0] as Core.Enums.Rental.MachineStatus? : null;
            var statusText = LocalizationService.Instance[MachineStatusToLabelConverter.KeyFor(status)];
            return string.Format(LocalizationService.Instance["Machine.Status.TooltipFormat"], statusText);
        }
    }
}
