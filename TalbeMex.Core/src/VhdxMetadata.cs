namespace TalbeMex.Core;

/// <summary>
/// Adjunct row to <c>Storages</c> holding per-VHDX format / OS metadata.
/// </summary>
public sealed class VhdxMetadata
{
    /// <summary>Aggregate Id — FK to <c>Storages.Id</c>.</summary>
    public int Id { get; set; }

    /// <summary>
    /// All properties have public setters, so the row is mutated in place rather than copied.
    /// </summary>
    public int CommandId { get; set; }

    public string? ImageName { get; set; }

    public string? VhdxPath { get; set; }

    public OperatingSystemKind OperatingSystem { get; set; }

    public string? OsVersion { get; set; }

    public string? MacAddress { get; set; }

    public string? UserId { get; set; }

    public bool Pooled { get; set; }

    public bool Deleted { get; set; }

    /// <summary>Optional per-VHDX GPU policy path override.</summary>
    public string? GpuConfigPath { get; set; }

    public bool GpuConfigEnabled { get; set; }

    public string? LastSessionMac { get; set; }

    public bool SeparateUpload { get; set; }

    /// <summary>
    /// Int, so an unset cache storage reads as 0 rather than null.
    /// </summary>
    public int CacheStorageId { get; set; }
}
