/*
 * Two message records for data transfer work: one names a job by its id alone, and the other
 * reports that job's status, its byte and file counts against their totals, and an optional error
 * code and message.
 */
namespace TalbeMex.Core;

public sealed record DataTransferJobMessage(long JobId);

public sealed record DataTransferProgressMessage
{
    public long JobId { get; init; }
    public string UserId { get; init; } = string.Empty;
    public DataTransferStatus Status { get; init; }
    public long BytesTransferred { get; init; }
    public long TotalBytes { get; init; }
    public long FilesTransferred { get; init; }
    public long TotalFiles { get; init; }
    public string? ErrorCode { get; init; }
    public string? ErrorMessage { get; init; }
}
