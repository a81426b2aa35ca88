/*
 * A mutable description of one volume; the size and the remaining size are separate long values,
 * and all the other fields are optional strings.
 */
namespace TalbeMex.Core;

public sealed class VolumeInfo
{
    public string? UniqueId { get; set; }
    public string? DriveLetter { get; set; }
    public string? DriveType { get; set; }
    public string? FileSystem { get; set; }
    public string? FileSystemLabel { get; set; }
    public string? HealthStatus { get; set; }
    public long Size { get; set; }
    public long SizeRemaining { get; set; }
}
