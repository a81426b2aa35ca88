/*
 * Single-value converter that yields true when the bound value is a MachineStatus that
 * MachineStatusToBrushConverter.IsBlinking accepts, and false for anything else, including null.
 * Converting back throws.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace SollaTro.App.Converters.Machine
{
    public sealed class MachineStatusToBlinkConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is Core.Enums.Rental.MachineStatus status && MachineStatusToBrushConverter.IsBlinking(status);

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
