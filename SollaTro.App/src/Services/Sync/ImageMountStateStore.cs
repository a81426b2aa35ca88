/*
 * Persists the mounted machine id and an image length as one small JSON file in the config
 * directory. Reads treat a missing, unreadable or non-positive-id file as no state. Writes and
 * deletes swallow every exception, so callers never see I/O errors, and saving a zero length keeps
 * the length already on disk.
 */
using System.Text.Json;
using SollaTro.Core.Common;

namespace SollaTro.App.Services.Sync;

/// <summary>
/// Remembers which render machine currently holds the mounted image and the image length.
/// </summary>
internal static class ImageMountStateStore
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false
    };

    internal static string FilePath { get; set; } = Path.Combine(AppPaths.GetConfigDirectory(), "image-mount-state.json");

    /// <summary>
    /// Yields null unless a stored id is positive.
    /// </summary>
    public static int? TryReadMachineId() => TryRead()?.MachineId is > 0 and var id ? id : null;
    /// <summary>
    /// Returns 0 when no state or no positive length is stored.
    /// </summary>
    public static long TryReadVhdxLength() => TryRead()?.VhdxLength is > 0 and var length ? length : 0;

    public static MountState? TryRead()
    {
        try
        {
            if (!File.Exists(FilePath)) return null;
            var state = JsonSerializer.Deserialize<MountState>(File.ReadAllText(FilePath), JsonOptions);
            return state is { MachineId: > 0 } ? state : null;
        }
        catch
        {
            return null;
        }
    }

    public static void Save(int machineId, long vhdxLength = 0)
    {
        // A non-positive id deletes the file instead of storing it.
        if (machineId <= 0)
        {
            Clear();
            return;
        }

        try
        {
            // Keeps the stored length, e.g. Save(5) after Save(3, 1024) writes machine 5 with
            // length 1024.
            if (vhdxLength <= 0) vhdxLength = TryReadVhdxLength();
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(new MountState(machineId, vhdxLength), JsonOptions));
        }
        catch
        {
            // Best-effort persistence.
        }
    }

    public static void SaveMachineId(int machineId)
    {
        // Reads the stored length up front; Save would fall back to it the same way.
        Save(machineId, TryReadVhdxLength());
    }

    public static void Clear()
    {
        try
        {
            if (File.Exists(FilePath))
                File.Delete(FilePath);
        }
        catch
        {
        }
    }

    internal sealed record MountState(int MachineId, long VhdxLength = 0);
}
