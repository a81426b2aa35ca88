/*
 * Chooses the error text for a bound MachineDto. The generic localized error label is used unless
 * IsNoSupport is set, in which case the NotAvailablePleaseChangePackage text is used. A missing or
 * non-DTO value gives null.
 */
using Avalonia.Data.Converters;
using SollaTro.Core.Dto.Content.Machine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineTextErrorConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            if (values.Count == 0 || values[0] is not MachineDto machine)
            {
                return null;
            }

            var loc = Services.Localization.LocalizationService.Instance;
            if (!machine.IsNoSupport)
            {
                return loc["Machine.Status.Error"];
            }

            return loc["Machine.Dto.NotAvailablePleaseChangePackage"];
        }
    }
}
