using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.Tasks;

namespace SollaTro.App.Converters;

/// <summary>
/// Returns the localized label for the per-row "Show" action: "Open folder"
/// when the target is a folder, "Show in folder" for a file. Returns null
/// unless StatusTask is Success; the Success guard is shared with
/// <see cref="TaskShowActionVisibleConverter"/>.
/// </summary>
public sealed class TaskShowActionLabelConverter : IMultiValueConverter
{
    public static readonly TaskShowActionLabelConverter Instance = new();

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        var status   = values.Count > 0 ? values[0] as StatusTaskEnum? : null;
        var typeItem = values.Count > 1 ? values[1] as TypeItemEnum? : null;

        // This checks only the status and not the task type. A successful non-download row can
        // therefore get a label while the visibility converter keeps its button hidden.
        if (status != StatusTaskEnum.COMPLETED)
            return null;

        // Any other item type, or a missing one, gives null, which matches the hidden state in the
        // visibility converter.
        return typeItem switch
        {
            TypeItemEnum.FOLDER    => LocalizationService.Instance["TransferData.Tasks.Action.OpenFolder"],
            TypeItemEnum.FILE      => LocalizationService.Instance["TransferData.Tasks.Action.ShowInFolder"],
            _                          => null
        };
    }
}
