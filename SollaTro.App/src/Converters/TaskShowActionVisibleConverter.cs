using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.Tasks;

namespace SollaTro.App.Converters;

/// <summary>
/// Decides whether the per-row "Show" button is visible in the Tasks list.
/// Pure function of TypeTask + StatusTask + TypeItem.
/// </summary>
/// <remarks>
/// Visible iff: Status == Success &amp;&amp; TypeTask == Download &amp;&amp;
/// TypeItem is TaskFolder / TaskFile. The label comes from
/// <see cref="TaskShowActionLabelConverter"/>, which applies the same Success guard.
/// </remarks>
public sealed class TaskShowActionVisibleConverter : IMultiValueConverter
{
    public static readonly TaskShowActionVisibleConverter Instance = new();

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        var status   = values.Count > 0 ? values[0] as StatusTaskEnum? : null;
        var typeTask = values.Count > 1 ? values[1] as TypeTaskEnum? : null;
        var typeItem = values.Count > 2 ? values[2] as TypeItemEnum? : null;

        // The "is ... or ..." pattern applies to typeItem alone. A null status, type or item, or
        // too few bound values, therefore always yields false.
        return status == StatusTaskEnum.COMPLETED
               && typeTask == TypeTaskEnum.Download
               && typeItem is TypeItemEnum.FOLDER or TypeItemEnum.FILE;
    }
}
