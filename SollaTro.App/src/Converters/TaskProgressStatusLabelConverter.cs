/*
 * Builds a task-row status label from three bound values: a status, a task type and a double
 * progress. Running tasks get a localized type prefix and the progress with one decimal, placed
 * into a localized format. Other statuses map to a localized status name, and a missing status
 * gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Enums.Tasks;

namespace SollaTro.App.Converters;

/// <summary>
/// Converts a task's StatusTask + TaskType + task-level progress percent into a
/// single status label. For Running tasks, returns "Downloading 45.2%" /
/// "Uploading 45.2%". For other statuses, returns the localized status name
/// (Completed, Stopped, Waiting, Failed, Cancelled, Retrying).
/// </summary>
public sealed class TaskProgressStatusLabelConverter : IMultiValueConverter
{
    public static readonly TaskProgressStatusLabelConverter Instance = new();

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // The as-cast yields null when the value is missing or of another type, and that leads to
        // the null result below.
        var status = values.Count > 0 ? values[0] as StatusTaskEnum? : null;
        var type = values.Count > 1 ? values[1] as TypeTaskEnum? : null;
        // Progress must arrive as a double; any other type, or a missing third value, counts as
        // 0.0.
        var progress = values.Count > 2 && values[2] is double p ? p : 0.0;

        if (status == StatusTaskEnum.RUNNING)
        {
            var prefix = LocalizationService.Instance[PrefixKeyFor(type)];
            // The prefix fills placeholder 0 and the number fills placeholder 1. The number uses
            // the invariant culture, so 7 becomes "7.0" with a dot whatever the UI culture.
            return string.Format(
                LocalizationService.Instance["TransferData.Tasks.Status.RunningFormat"],
                prefix,
                progress.ToString("0.0", CultureInfo.InvariantCulture));
        }

        return status switch
        {
            null => null,
            _ => LocalizationService.Instance[StatusKeyFor(status.Value)],
        };
    }

    /// <summary>
    /// Any type without a case here, a null type included, uses the Unknown prefix key.
    /// </summary>
    private static string PrefixKeyFor(TypeTaskEnum? typeTask)
    {    	
    	return typeTask switch
        {
            TypeTaskEnum.Download => "TransferData.Tasks.Prefix.Downloading",
            TypeTaskEnum.Upload   => "TransferData.Tasks.Prefix.Uploading",
            TypeTaskEnum.MOVE_TO  => "TransferData.Tasks.Prefix.Moving",
            _                     => "TransferData.Tasks.Prefix.Unknown",
        };
    }

    /// <summary>
    /// Any status without a case here falls back to the Waiting key.
    /// </summary>
    private static string StatusKeyFor(StatusTaskEnum status) => status switch
    {
        StatusTaskEnum.COMPLETED => "TransferData.Tasks.Status.Completed",
        StatusTaskEnum.STOPED    => "TransferData.Tasks.Status.Stopped",
        StatusTaskEnum.WAITING   => "TransferData.Tasks.Status.Waiting",
        StatusTaskEnum.Failed    => "TransferData.Tasks.Status.Failed",
        StatusTaskEnum.CANCELLED => "TransferData.Tasks.Status.Cancelled",
        StatusTaskEnum.RETRYING  => "TransferData.Tasks.Status.Retrying",
        _ => "TransferData.Tasks.Status.Waiting",
    };
}
