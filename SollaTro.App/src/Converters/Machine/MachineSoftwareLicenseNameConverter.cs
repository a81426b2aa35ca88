/*
 * Maps a bound MachineDto's SoftwareLicenseId to a localized license name. IDs 1, 2 and 5 each
 * have their own entry, and every other ID gets the default label. A missing or non-DTO first
 * value gives null.
 */
using Avalonia.Data.Converters;
using SollaTro.Core.Dto.Content.Machine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineSoftwareLicenseNameConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            if (values.Count == 0 || values[0] is not MachineDto machine)
            {
                return null;
            }

            var loc = Services.Localization.LocalizationService.Instance;
            return machine.SoftwareLicenseId switch
            {
                1 => loc["Machine.Dto.LicenseCinema4D"],
                2 => loc["Machine.Dto.LicenseRedshift"],
                5 => loc["Machine.Dto.LicenseCinema4DRedshift"],
                _ => loc["Machine.Dto.LicenseDefault"],
            };
        }
    }
}
