using System;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;
using SollaTro.Core.Dto.Content.Machine;

namespace SollaTro.App.Converters.Transfer;

/// <summary>
/// Whether a machine tile can connect (<see cref="MachinePickerViewModel.CanConnect"/>); the parameter
/// "invert" gives the opposite, for the element shown in its place.
/// </summary>
public sealed class MachinePickerCanConnectConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var canConnect = value is MachineDto machine && MachinePickerViewModel.CanConnect(machine);
        return "invert".Equals(parameter as string, StringComparison.OrdinalIgnoreCase) ? !canConnect : canConnect;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
