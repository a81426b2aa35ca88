/*
 * Builds the label for a transfer job row from a multi-binding of status and progress. Copying
 * shows a formatted percentage, other statuses map to fixed localization keys, and a missing or
 * non-status first value gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Enums.TransferWithImage;

namespace SollaTro.App.Converters;

/// <summary>
/// Stato di una riga del job in "Transfer data": all'avvio il servizio produce
/// <see cref="JobTransferWithImageStatus.Queued"/>; non e' lo stesso di "trasferimento in corso".
/// </summary>
public sealed class JobTransferStatusLabelConverter : IMultiValueConverter
{
    public static readonly JobTransferStatusLabelConverter Instance = new();

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        var status = values.Count > 0 ? values[0] as JobTransferWithImageStatus? : null;
        // Progress must be a boxed double; any other value, or a missing second binding, counts as
        // 0.
        var progress = values.Count > 1 ? values[1] is double d ? d : 0.0 : 0.0;
        // Invariant culture keeps a dot separator whatever the UI culture, so 37.46 becomes
        // "37.5".
        if (status == JobTransferWithImageStatus.Copying)
            return string.Format(LocalizationService.Instance["TransferData.Job.Status.CopyingFormat"],
                progress.ToString("0.0", CultureInfo.InvariantCulture));
        if (status is not { } s)
            return null;
        return LocalizationService.Instance[KeyFor(s)];
    }

    private static string KeyFor(JobTransferWithImageStatus status)
    {
        // Statuses without their own case show the queued label; Copying never reaches this switch
        // because it is handled earlier.
        return status switch
        {
            JobTransferWithImageStatus.Queued => "TransferData.Job.Status.Queued",
            JobTransferWithImageStatus.Completed => "TransferData.Tasks.Status.Completed",
            JobTransferWithImageStatus.Failed => "TransferData.Tasks.Status.Failed",
            JobTransferWithImageStatus.InvalidRuleData => "TransferData.Job.Status.Error",
            JobTransferWithImageStatus.UserRefusedStorage => "TransferData.Job.Status.NotEnoughSpace",
            _ => "TransferData.Job.Status.Queued"
        };
    }
}
