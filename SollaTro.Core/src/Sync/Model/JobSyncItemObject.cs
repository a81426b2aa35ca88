/*
 * Describes one sync job item by type, status and a queued flag, plus three generic nullable
 * string parameters.
 */
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Core.Sync.Model
{
    public class JobSyncItemObject
    {
        public bool InQueue { get; set; }
        public EnumTypeSync Type { get; set; }
        public EnumStatusSync Status { get; set; }
        public string? Param1 { get; set; }
        public string? Param2 { get; set; }
        public string? Param3 { get; set; }
    }
}
