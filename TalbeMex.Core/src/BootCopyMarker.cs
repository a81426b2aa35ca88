namespace TalbeMex.Core;

/// <summary>
/// The one marker file that tells every consumer the local copy is not the clean bits.
///
/// Every reader and writer of the marker must agree on where it lives, so the
/// location is defined here once.
/// </summary>
public static class BootCopyMarker
{
    /// <summary>The marker's path relative to the shared data root.</summary>
    public const string RelativePath = @"talbeMex\BOOT_COPY";

    /// <summary>Full path under the shared ProgramData data root.</summary>
    public static string FilePath
        => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), RelativePath);
}
