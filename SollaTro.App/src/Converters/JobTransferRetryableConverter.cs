using System;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.Core.Enums.TransferWithImage;

namespace SollaTro.App.Converters;

/// <summary>
/// True when a single-file transfer job can be retried from the Transfer Data UI
/// (terminal failure states, plus user refusal after a partial).
/// </summary>
public sealed class JobTransferRetryableConverter : IValueConverter
{
    public static readonly JobTransferRetryableConverter Instance = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        JobTransferWithImageStatus status;
        // The tuple only serves to assign status in a pattern expression; any non-enum value ends
        // up not retryable.
        var (_, converted) = value switch
        {
            JobTransferWithImageStatus typed => (status = typed, true),
            _ => (status = default, false)
        };
        return converted && status is JobTransferWithImageStatus.UserRefusedStorage
            or JobTransferWithImageStatus.Failed
            or JobTransferWithImageStatus.InvalidRuleData;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
