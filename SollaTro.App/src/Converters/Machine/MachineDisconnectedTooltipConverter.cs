/*
 * Builds a machine's connection tooltip from a bound MachineDto. Online machines get a localized
 * online label, offline machines with a disconnect time get that time shown in local time inside a
 * localized format, and the rest get a plain disconnected label. Any exception thrown while
 * building the text yields an empty string instead.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineDisconnectedTooltipConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            if (values.Count == 0 || values[0] is not MachineDto machine)
            {
                return null;
            }

            var loc = Services.Localization.LocalizationService.Instance;

            try
            {
                if (machine.IsMachineOnline)
                {
                    return loc["Machine.Dto.Online"];
                }

                if (machine.DisconnectedTime.HasValue)
                {
                    var backendTime = machine.DisconnectedTime.Value;
                    // The value is formatted and parsed back with the invariant culture, then
                    // marked as UTC whatever its kind was, so ToLocalTime shifts it by the local
                    // offset.
                    var utcTime = DateTime.SpecifyKind(DateTime.Parse(backendTime.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture), DateTimeKind.Utc);
                    var localDisconnectTime = utcTime.ToLocalTime();

                    return string.Format(loc["Machine.Dto.DisconnectedAtFormat"], localDisconnectTime.ToString("MMM dd yyyy hh:mm tt", CultureInfo.CurrentCulture));
                }

                return loc["Machine.Dto.Disconnected"];
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
