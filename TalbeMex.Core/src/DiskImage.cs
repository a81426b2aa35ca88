/*
 * A mutable record of one virtual disk file's properties; the three sizes are stored as separate
 * long values, with no link kept between them.
 */
namespace TalbeMex.Core;

public sealed class DiskImage
{
    public string? ComputerName { get; set; }
    public string? Path { get; set; }
    public string? VhdFormat { get; set; }
    public string? VhdType { get; set; }
    public long FileSize { get; set; }
    public long Size { get; set; }
    public long MinimumSize { get; set; }
    public string? ParentPath { get; set; }
    public string? DiskIdentifier { get; set; }
}
