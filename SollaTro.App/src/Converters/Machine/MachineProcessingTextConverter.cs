/*
 * Picks the localized text for a busy machine from a bound MachineDto, with checks in a fixed
 * order. Snapshot creation wins over snapshot restore, which wins over the Resetting and then
 * Restarting statuses. A missing DTO gives null.
 */
using Avalonia.Data.Converters;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Enums.Rental;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineProcessingTextConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            if (values.Count == 0 || values[0] is not MachineDto machine)
            {
                return null;
            }

            var loc = Services.Localization.LocalizationService.Instance;
            if (machine.IsSnsCreating)
            {
                return loc["Machine.Dto.CreatingSnapshot"];
            }

            if (machine.IsSnsRestoring)
            {
                return loc["Machine.Dto.RestoringSnapshot"];
            }

            if (machine.Status == MachineStatus.Resetting)
            {
                return loc["Machine.Dto.Resetting"];
            }

            if (machine.Status == MachineStatus.Restarting)
            {
                return loc["Machine.Dto.Restarting"];
            }

            // Any other status, including Processing itself, ends on this generic label.
            return loc["Machine.Dto.Processing"];
        }
    }
}
