/*
 * Maps a MachineStatus to a localized status label. KeyFor holds the status-to-key table and is
 * public, so MachineStatusToTooltipConverter builds its text from the same keys.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineStatusToLabelConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // The as-cast to a nullable MachineStatus gives null for a missing or differently
            // typed value, and KeyFor maps null to the Off key.
            var status = values.Count > 0 ? values[0] as Core.Enums.Rental.MachineStatus? : null;
            return LocalizationService.Instance[KeyFor(status)];
        }

        /// <summary>
        /// Every listed status has its own key. Null and any unlisted value fall back to
        /// Machine.Status.Off, so a key is always produced.
        /// </summary>
        public static string KeyFor(Core.Enums.Rental.MachineStatus? status) => status switch
        {
            Core.Enums.Rental.MachineStatus.Off => "Machine.Status.Off",
            Core.Enums.Rental.MachineStatus.OffForClone => "Machine.Status.OffForClone",
            Core.Enums.Rental.MachineStatus.Saved => "Machine.Status.Saved",
            Core.Enums.Rental.MachineStatus.Running => "Machine.Status.Running",
            Core.Enums.Rental.MachineStatus.Processing => "Machine.Status.Processing",
            Core.Enums.Rental.MachineStatus.Creating => "Machine.Status.Creating",
            Core.Enums.Rental.MachineStatus.Starting => "Machine.Status.Starting",
            Core.Enums.Rental.MachineStatus.ShuttingDown => "Machine.Status.ShuttingDown",
            Core.Enums.Rental.MachineStatus.Resetting => "Machine.Status.Resetting",
            Core.Enums.Rental.MachineStatus.Restarting => "Machine.Status.Restarting",
            Core.Enums.Rental.MachineStatus.Error => "Machine.Status.Error",
            Core.Enums.Rental.MachineStatus.NoSupport => "Machine.Status.NoSupport",
            _ => "Machine.Status.Off"
        };
    }
}
