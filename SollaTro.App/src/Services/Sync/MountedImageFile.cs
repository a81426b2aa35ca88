namespace SollaTro.App.Services.Sync;

/// <summary>One entry of a mounted image's folder, as the image-mount API lists it.</summary>
public sealed class MountedImageFile
{
    public string Name { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public bool IsDirectory { get; set; }
    public long Size { get; set; }
    public DateTime? ModifiedUtc { get; set; }
}
