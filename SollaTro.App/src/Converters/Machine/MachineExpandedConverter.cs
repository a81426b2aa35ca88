/*
 * Reports whether a machine row is expanded by asking the bound MachineViewModel about the bound
 * long machine ID. A missing or wrongly typed value gives false, not null.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineExpandedConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            if (values.Count < 2 || values[0] is not long machineId || values[1] is not ViewModels.Main.Machine.MachineViewModel vm)
            {
                return false;
            }

            return vm.IsMachineExpanded(machineId);
        }
    }
}
