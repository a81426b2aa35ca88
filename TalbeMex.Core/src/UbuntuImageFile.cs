namespace TalbeMex.Core;

/// <summary>
/// File naming of user images: Ubuntu images are packed ".ubimg" files, Windows ones keep the
/// master's disk extension.
/// </summary>
public static class UbuntuImageFile
{
    public const string Extension = ".ubimg";
    public const string DefaultWindowsExtension = ".vhdx";

    public static string UserImageExtension(OperatingSystemKind os, string? masterPath)
    {
        if (os == OperatingSystemKind.Ubuntu) return Extension;
        var extension = Path.GetExtension(masterPath);
        return string.IsNullOrEmpty(extension) ? DefaultWindowsExtension : extension;
    }
}
