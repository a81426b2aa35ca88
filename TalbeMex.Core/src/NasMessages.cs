namespace TalbeMex.Core;

/// <summary>Typed reply payload for <c>nas.session.start</c> / <c>session.end</c>.</summary>
public sealed class NasSessionReply
{
    public bool Ok { get; init; }

    public string? Code { get; init; }

    public string? Message { get; init; }

    /// <summary>
    /// Ok mirrors result.IsSuccess. On success Error is null, so Code and Message stay null; on
    /// failure both come from the error.
    /// </summary>
    public static NasSessionReply From(Result result)
    {
        ArgumentNullException.ThrowIfNull(result);
        return new NasSessionReply
        {
            Ok = result.IsSuccess,
            Code = result.Error?.Code,
            Message = result.Error?.Message
        };
    }
}

/// <summary>Periodic per-drive usage snapshot published on <c>nas.storage.report</c>.</summary>
public sealed class NasStorageReport
{
    public DateTimeOffset At { get; init; }

    /// <summary>
    /// The report period the agent states, sent with each snapshot.
    /// </summary>
    public int IntervalSeconds { get; init; }

    /// <summary>Reporting agent identifier (host name or agent id).</summary>
    public string Agent { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to an empty list, so a report with no drives still deserializes to a non-null
    /// collection.
    /// </summary>
    public IReadOnlyList<NasDriveReport> Drives { get; init; } = Array.Empty<NasDriveReport>();
}

public sealed class NasDriveReport
{
    /// <summary>Storage identifier the agent reported for its mounted drive.</summary>
    public int StorageId { get; init; }

    /// <summary>Absolute root path of the drive (platform-specific, e.g. <c>/data1</c> or <c>V:\</c>).</summary>
    public string Path { get; init; } = string.Empty;

    /// <summary>OS-reported filesystem name (<c>NTFS</c>, <c>ZFS</c>, <c>XFS</c>, ...).</summary>
    public string? DriveFormat { get; init; }

    /// <summary>OS-reported drive type (<c>Fixed</c>, <c>Network</c>, <c>Removable</c>, ...).</summary>
    public string? DriveType { get; init; }

    /// <summary>Total size in bytes. <c>0</c> + <see cref="Error"/> signals the agent could not query the drive.</summary>
    public long TotalBytes { get; init; }

    /// <summary>Free bytes visible to the agent process.</summary>
    public long FreeBytes { get; init; }

    /// <summary>Populated when the agent fails to read this drive; other fields stay zeroed.</summary>
    public string? Error { get; init; }
}
