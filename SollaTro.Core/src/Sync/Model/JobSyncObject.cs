/*
 * Mirrors a response envelope: error code, result, error and message text, and an optional list of
 * sync job entities.
 */
using System.Collections.Generic;
using SollaTro.Core.Entity.Sync;

namespace SollaTro.Core.Sync.Model
{
    public class JobSyncObject
    {
        public int ErrorCode { get; set; }
        public int Result { get; set; }
        public string? Error { get; set; }
        public string? Message { get; set; }
        public List<JobSyncEntity>? Data { get; set; }
    }
}
