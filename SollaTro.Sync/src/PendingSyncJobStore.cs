/*
 * Keeps a JSON file of deliveries that still have to be retried, so they survive a restart. It
 * holds at most one row per path and user. Each public method locks, reads the whole file, changes
 * the list in memory and writes it back. Within one instance, every call therefore sees the result
 * of the call before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SollaTro.Core.Common;
using Newtonsoft.Json;

namespace SollaTro.Sync;

public sealed class PendingSyncJobStore
{
    /// <summary>
    /// Action code written into every row this class adds; Same and PathsFor ignore rows carrying
    /// any other code, but Write keeps them in the file.
    /// </summary>
    public const int SyncInputToZ = 20;

    private readonly string _path;
    /// <summary>
    /// Serializes the read-modify-write cycles; it only guards callers that share this instance.
    /// </summary>
    private readonly object _file = new();

    public PendingSyncJobStore(string? path = null)
    {
        _path = path ?? Path.Combine(AppPaths.GetConfigDirectory(), "pending-sync-jobs.json");
    }

    public void Add(string path, string userId)
    {
        lock (_file)
        {
            var rows = Read();
            // Drops any earlier row for the same path and user first, so adding twice keeps one
            // row, placed at the end.
            rows.RemoveAll(row => Same(row, path, userId));
            rows.Add(new PendingSyncJob {Path = path, Action = SyncInputToZ, UserId = userId});
            Write(rows);
        }
    }

    public void Remove(string path, string userId)
    {
        lock (_file)
        {
            var rows = Read();
            // When nothing matched, the file is left untouched.
            if (rows.RemoveAll(row => Same(row, path, userId)) == 0) return;
            Write(rows);
        }
    }

    public IReadOnlyList<string> PathsFor(string userId)
    {
        lock (_file)
            return Read()
                .Where(row => row.Action == SyncInputToZ && string.Equals(row.UserId, userId, StringComparison.Ordinal))
                .Select(row => row.Path)
                .ToArray();
    }

    private List<PendingSyncJob> Read()
    {
        try
        {
            // A missing file, a file holding JSON null, or one that fails to read or parse all
            // yield an empty list, so the next Write replaces the file.
            return File.Exists(_path)
                ? JsonConvert.DeserializeObject<List<PendingSyncJob>>(File.ReadAllText(_path)) ?? []
                : [];
        }
        catch (Exception)
        {
            return [];
        }
    }

    private void Write(List<PendingSyncJob> rows)
    {
        var dir = Path.GetDirectoryName(_path);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        // Writes to a side file and then moves it over the target with overwrite, so the target
        // holds either the old list or the new one rather than a partly written file.
        var tmp = _path + ".tmp";
        File.WriteAllText(tmp, JsonConvert.SerializeObject(rows));
        File.Move(tmp, _path, true);
    }

    /// <summary>
    /// Matching is ordinal, so paths that differ only in case are separate jobs.
    /// </summary>
    private static bool Same(PendingSyncJob row, string path, string userId)
        => row.Action == SyncInputToZ &&
           string.Equals(row.Path, path, StringComparison.Ordinal) &&
           string.Equals(row.UserId, userId, StringComparison.Ordinal);

    private sealed class PendingSyncJob
    {
        public int Action { get; set; }
        public string Path { get; set; } = string.Empty;
        public string UserId { get; set; } = string.Empty;
    }
}
