/*
 * Formats a MachineDto as a one-line caption for one-way bindings.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.Core.Dto.Content.Machine;

namespace SollaTro.App.Converters.ExtraService;

/// <summary>A machine as the open-port popup lists it: its name and id.</summary>
public sealed class OpenPortMachineCaptionConverter : IValueConverter
{
    public static readonly OpenPortMachineCaptionConverter Instance = new();

    /// <summary>
    /// Example: Name "web" and Id 12 give "web (#12)"; null or any value that is not a MachineDto
    /// gives an empty string.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is MachineDto machine ? $"{machine.Name} (#{machine.Id})" : string.Empty;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
