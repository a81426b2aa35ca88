/*
 * Detects a folder upload whose local directory has vanished and fails each unfinished file with a
 * not-exist code, leaving failed or completed entries untouched.
 */
using System.IO;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Sync.Provider;

internal static class FolderUploadSource
{
    /// <summary>
    /// A null or blank path returns false, so only a named folder that no longer exists counts as
    /// missing.
    /// </summary>
    public static bool DirectoryMissing(bool isFolder, string? localFolder) =>
        isFolder &&
        !string.IsNullOrWhiteSpace(localFolder) &&
        !Directory.Exists(localFolder);

    public static void MarkIncompleteMissing(IEnumerable<TaskDetailDto>? files)
    {
        if (files == null) return;
        foreach (var file in files)
        {
            if (file.Status is StatusTaskEnum.Failed or StatusTaskEnum.COMPLETED) continue;
            file.Status = StatusTaskEnum.Failed;
            file.FailedCode = EnumFailedCode.FILE_NOT_EXIST;
        }
    }
}
