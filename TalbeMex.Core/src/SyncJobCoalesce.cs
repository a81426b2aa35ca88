using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TalbeMex.Core;

/// <summary>What to do with an incoming transfer job given the queue so far.</summary>
/// <param name="Action">Create a row, reuse one, or park.</param>
/// <param name="Existing">The row when <see cref="SyncCoalesceAction.Reuse"/>.</param>
/// <param name="Param1">Path to store on a reused row; null keeps its own.</param>
public readonly record struct SyncCoalesceDecision(
    SyncCoalesceAction Action,
    FileSyncJob? Existing,
    string? Param1);

/// <summary>One transfer's area of interest, seen the way the two dialogs do.</summary>
public static class SyncJobCoalesce
{
    /// <summary>
    /// Inputs and outputs get their own rules; any other kind merges only with an identical Param1,
    /// compared case-sensitively.
    /// </summary>
    public static SyncCoalesceDecision Decide(
        IReadOnlyList<FileSyncJob> active,
        SyncJobKind kind,
        string param1)
    {
        if (kind == SyncJobKind.SyncInputToZ)
        {
            return DecideInput(active, param1);
        }

        if (kind == SyncJobKind.SyncOutputToS3)
        {
            return DecideOutput(active, param1);
        }

        var same = active.FirstOrDefault(
            job => string.Equals(job.Param1, param1, StringComparison.Ordinal));
        return same is not null
            ? new SyncCoalesceDecision(SyncCoalesceAction.Reuse, same, null)
            : new SyncCoalesceDecision(SyncCoalesceAction.Create, null, param1);
    }

    /// <summary>A '\\'-rooted path with no trailing separator.</summary>
    public static string NormalizePath(string path)
    {
        // Forward slashes become backslashes, and null and blank map to the root. Example: " a/b/
        // " gives "\a\b".
        var trimmed = (path ?? string.Empty).Replace('/', '\\').Trim();
        if (trimmed.Length == 0 || trimmed == "\\")
        {
            return "\\";
        }

        trimmed = trimmed.TrimEnd('\\');
        return trimmed.Length == 0
            ? "\\"
            : trimmed.StartsWith('\\') ? trimmed : "\\" + trimmed;
    }

    /// <summary><paramref name="parent"/> equals or is an ancestor of <paramref name="child"/>.</summary>
    public static bool Covers(string parent, string child)
    {
        var p = NormalizePath(parent);
        var c = NormalizePath(child);
        // The root covers every path.
        if (p == "\\")
        {
            return true;
        }

        return c.Equals(p, StringComparison.OrdinalIgnoreCase)
            || c.StartsWith(p + "\\", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The deepest ancestor covering both paths, or '\\' at the root.</summary>
    public static string CommonParent(string left, string right)
    {
        var a = NormalizePath(left);
        var b = NormalizePath(right);
        if (Covers(a, b))
        {
            return a;
        }

        if (Covers(b, a))
        {
            return b;
        }

        // Segments are compared case-insensitively, but the result keeps the left path's casing.
        // Example: "\a\b" and "\a\c" give "\a".
        var partsA = a.Trim('\\').Split('\\', StringSplitOptions.RemoveEmptyEntries);
        var partsB = b.Trim('\\').Split('\\', StringSplitOptions.RemoveEmptyEntries);
        var shared = new List<string>();
        var depth = Math.Min(partsA.Length, partsB.Length);
        for (var i = 0; i < depth; i++)
        {
            if (!partsA[i].Equals(partsB[i], StringComparison.OrdinalIgnoreCase))
            {
                break;
            }

            shared.Add(partsA[i]);
        }

        return shared.Count == 0 ? "\\"
            : "\\" + string.Join('\\', shared);
    }

    /// <summary>Waiting jobs superseded by a wider <paramref name="keep"/> one.</summary>
    public static IEnumerable<FileSyncJob> Extras(IReadOnlyList<FileSyncJob> active, FileSyncJob keep)
    {
        return active.Where(job =>
            job.Id != keep.Id && job.Status != SyncJobStatus.Processing
            && Covers(keep.Param1, job.Param1));
    }

    private static SyncCoalesceDecision DecideInput(
        IReadOnlyList<FileSyncJob> active,
        string param1)
    {
        // Only the oldest waiting row, lowest Id, takes incoming work; later waiting rows are left
        // alone.
        var waiting = Waiting(active);
        if (waiting is not null)
        {
            var kept = StagingRoot(waiting.Param1);
            var joining = StagingRoot(param1);
            // Two different staging folders are never combined into one row.
            if (kept is not null && joining is not null
                && !string.Equals(kept, joining, StringComparison.OrdinalIgnoreCase))
            {
                // Await carries the new path so the request can be replayed once the queue moves.
                return new SyncCoalesceDecision(SyncCoalesceAction.Await, null, param1);
            }

            // A destination without staging is interchangeable — store the
            // staged path when one arrives, otherwise keep the row's own.
            var keep = HasStaging(waiting.Param1) || !HasStaging(param1)
                ? null
                : param1;
            return new SyncCoalesceDecision(SyncCoalesceAction.Reuse, waiting, keep);
        }

        // The one downloading now finishes first; one row then covers what
        // followed, so a second caption never names a transfer that hasn't begun.
        return active.Any(job => job.Status == SyncJobStatus.Processing)
            ? new SyncCoalesceDecision(SyncCoalesceAction.Await, null, param1)
            : new SyncCoalesceDecision(SyncCoalesceAction.Create, null, param1);
    }

    private static SyncCoalesceDecision DecideOutput(
        IReadOnlyList<FileSyncJob> active,
        string param1)
    {
        // Stored paths are normalized, so comparisons against existing rows stay consistent.
        var path = NormalizePath(param1);

        var waiting = Waiting(active);
        if (waiting is not null)
        {
            // The waiting row widens to the deepest folder shared by both paths, so one upload
            // covers both requests.
            return new SyncCoalesceDecision(
                SyncCoalesceAction.Reuse, waiting, CommonParent(waiting.Param1, path));
        }

        var running = active.FirstOrDefault(job => job.Status == SyncJobStatus.Processing);
        if (running is null)
        {
            return new SyncCoalesceDecision(SyncCoalesceAction.Create, null, path);
        }

        // A running job already includes any folder under its own path, so a covered request rides
        // along; anything else waits.
        return Covers(running.Param1, path)
            ? new SyncCoalesceDecision(SyncCoalesceAction.Reuse, running, null)
            : new SyncCoalesceDecision(SyncCoalesceAction.Await, null, path);
    }

    private static FileSyncJob? Waiting(IReadOnlyList<FileSyncJob> active)
    {
        return active
            .Where(job => job.Status != SyncJobStatus.Processing)
            .OrderBy(job => job.Id)
            .FirstOrDefault();
    }

    /// <summary>Whether the path names an input staging folder anywhere in it.</summary>
    private static bool HasStaging(string path)
    {
        // Matches the marker anywhere in the path, while StagingRoot checks only the first
        // segment; a nested marker counts here but gives no root.
        return (path ?? string.Empty).Contains("_INPUT_TALBEMEX", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The first path segment when it is a staging folder, otherwise null.</summary>
    private static string? StagingRoot(string path)
    {
        var root = NormalizePath(path).Trim('\\')
            .Split('\\', StringSplitOptions.RemoveEmptyEntries)
            .FirstOrDefault();
        return root is not null && root.Contains("_INPUT_TALBEMEX", StringComparison.OrdinalIgnoreCase)
            ? root
            : null;
    }
}
