using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;
using SollaTro.Core.Dto.Content.Machine;

namespace SollaTro.App.Converters.Transfer;

/// <summary>
/// Resolves a machine tile's cert / incompatibility state into one tooltip line —
/// <see cref="MachinePickerViewModel.InvalidReasonKey"/> is the single source of truth for
/// the reason, so the tooltip can never disagree with the disabled state or the labels.
/// Empty when no machine is bound or when there is no reason to show.
/// </summary>
public sealed class MachinePickerInvalidReasonConverter : IMultiValueConverter
{
    public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // An empty result, not null, keeps the tooltip blank when the bound item is missing or is
        // not a MachineDto.
        if (values.Count == 0 || values[0] is not MachineDto machine)
            return string.Empty;

        // A null key means there is no reason to show.
        var key = MachinePickerViewModel.InvalidReasonKey(machine);
        return key is null ? string.Empty : LocalizationService.Instance[key];
    }
}
