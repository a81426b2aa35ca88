/*
 * ToEnvelope maps a transfer job's progress message onto the desktop's numeric status codes and
 * wraps it with the machine id and stage the caller passes. The two sealed classes below are
 * init-only carriers that only this method fills. Type and DesPath are never set here, so they
 * keep their defaults.
 */
namespace TalbeMex.Core;

/// <summary>
/// Turns a flat <see cref="DataTransferProgressMessage"/> into the transfer envelope the desktop
/// already shows for image transfers. Status numbers are the desktop's: 0 none, 1 processing,
/// 2 succeed, 3 failed, 4 except.
/// </summary>
public static class DataTransferDesktopProgress
{
    private const int StatusNone = 0;
    private const int StatusProcessing = 1;
    private const int StatusSucceed = 2;
    private const int StatusFailed = 3;
    private const int StatusExcept = 4;

    public static DataTransferDesktopEnvelope ToEnvelope(DataTransferProgressMessage message, int machineId, int stage)
    {
        // A null message throws ArgumentNullException before any mapping.
        ArgumentNullException.ThrowIfNull(message);
        // Queued, and any value outside the four listed, falls to StatusNone, so a queued job
        // reports 0.
        var status = message.Status switch
        {
            DataTransferStatus.Running => StatusProcessing,
            DataTransferStatus.Succeeded => StatusSucceed,
            DataTransferStatus.Failed => StatusFailed,
            DataTransferStatus.Cancelled => StatusExcept,
            _ => StatusNone,
        };
        // IsDone is true for the three terminal codes only: Cancelled gives status 4 and IsDone
        // true, while Running gives 1 and false. Byte counts pass through unchanged because both
        // sides are long.
        return new DataTransferDesktopEnvelope
        {
            MachineId = machineId,
            Stage = stage,
            Message = new DataTransferDesktopMessage
            {
                // File counts are int on the desktop side, so larger counts are capped.
                TotalFile = (int)Math.Clamp(message.TotalFiles, 0, int.MaxValue),
                FileTransferred = (int)Math.Clamp(message.FilesTransferred, 0, int.MaxValue),
                TotalByte = message.TotalBytes,
                ByteTransferred = message.BytesTransferred,
                Status = status,
                IsDone = status is StatusSucceed or StatusFailed or StatusExcept,
            },
        };
    }
}

public sealed class DataTransferDesktopEnvelope
{
    public int MachineId { get; init; }
    public int Stage { get; init; }
    /// <summary>
    /// Starts as an empty message, so an envelope built without setting Message still has one.
    /// </summary>
    public DataTransferDesktopMessage Message { get; init; } = new();
}

public sealed class DataTransferDesktopMessage
{
    public int TotalFile { get; init; }
    public int FileTransferred { get; init; }
    public long TotalByte { get; init; }
    public long ByteTransferred { get; init; }
    public int Status { get; init; }
    public int Type { get; init; }
    public string? DesPath { get; init; }
    public bool IsDone { get; init; }
}
