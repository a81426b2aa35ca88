using System;
using System.Collections.Generic;
using SollaTro.Core.Sync.Model;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Sync.Provider
{
    /// <summary>
    /// Merges a local folder listing with the remote listing into a single
    /// set of FileObject entries for the Output drive. Local entries whose name
    /// also exists remotely are marked Sendable, all other local entries
    /// NotSendable. Remote-only files are appended with NotData. Names are
    /// compared case-insensitively.
    /// </summary>
    public static class OutputDriveListing
    {
        public static List<FileObject> Merge(IReadOnlyList<FileObject> local, IReadOnlyList<FileObject> remote)
        {
            // Entries with a null or empty name are never put in the remote set, so they can never
            // make a local entry Sendable.
            var remoteNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var r in remote)
            {
                if (!string.IsNullOrEmpty(r.Name))
                {
                    remoteNames.Add(r.Name);
                }
            }

            var result = new List<FileObject>(local.Count + remote.Count);
            // Tracks local names so that a remote file with the same name, in any letter case, is
            // not appended a second time.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var l in local)
            {
                if (!string.IsNullOrEmpty(l.Name))
                {
                    seen.Add(l.Name);
                }
                // A local entry with no name is always NotSendable, even when a nameless remote
                // entry exists.
                l.Status = !string.IsNullOrEmpty(l.Name) && remoteNames.Contains(l.Name)
                    ? EnumStatusFileObject.Y_DRIVE_BOTH : EnumStatusFileObject.Y_DRIVE_LOCAL_ONLY;
                result.Add(l);
            }
            foreach (var r in remote)
            {
                // Add returning false also drops repeated remote names, so only the first remote
                // entry with a given name is kept.
                if (!string.IsNullOrEmpty(r.Name) && seen.Add(r.Name))
                {
                    r.Status = EnumStatusFileObject.Y_DRIVE_S3_ONLY;
                    result.Add(r);
                }
            }
            return result;
        }
    }
}
