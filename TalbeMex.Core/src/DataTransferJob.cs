/*
 * Defines a mutable transfer job entity with status, retry counters, lease and heartbeat times,
 * progress totals and error details, plus an init-only source and destination pair.
 */
namespace TalbeMex.Core;

/// <summary>
/// One physical data transfer job with its lease, progress and error state.
/// </summary>
public sealed class DataTransferJob
{
    public long Id { get; set; }
    public DataTransferKind Kind { get; set; }
    public string UserId { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public DataTransferStatus Status { get; set; }
    public int? MachineId { get; set; }
    /// <summary>
    /// Defaults to an empty JSON array, so a job that is never given paths still holds parseable
    /// text.
    /// </summary>
    public string PathsJson { get; set; } = "[]";
    public string? VhdxPath { get; set; }
    public string IdempotencyKey { get; set; } = string.Empty;
    public int Attempt { get; set; }
    /// <summary>
    /// Attempt starts at zero and the limit defaults to five; nothing in this class increments
    /// Attempt or enforces the limit.
    /// </summary>
    public int MaxAttempts { get; set; } = 5;
    public string? LeaseOwner { get; set; }
    public DateTimeOffset? LeaseExpiresAt { get; set; }
    public DateTimeOffset? HeartbeatAt { get; set; }
    public bool CancellationRequested { get; set; }
    /// <summary>
    /// These counters are plain values, so any progress ratio built from them has to handle totals
    /// of zero.
    /// </summary>
    public long BytesTransferred { get; set; }
    public long TotalBytes { get; set; }
    public long FilesTransferred { get; set; }
    public long TotalFiles { get; set; }
    public string? ErrorCode { get; set; }
    public string? ErrorMessage { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public DateTimeOffset? CompletedAt { get; set; }
}

/// <summary>
/// Both values default to empty strings and can only be set during initialization.
/// </summary>
public sealed class DataTransferPath
{
    public string Source { get; init; } = string.Empty;
    public string Destination { get; init; } = string.Empty;
}
