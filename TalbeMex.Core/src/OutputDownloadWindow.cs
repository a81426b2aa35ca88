namespace TalbeMex.Core;

/// <summary>Extra S3 output access granted (or listing query semantics) — operator / licence extension.</summary>
public sealed record OutputDownloadWindow(
    int DurationHours,
    DateTimeOffset? RequestExpired);
