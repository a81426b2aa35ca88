/*
 * Identifies the machine whose snapshots are listed.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class SnapshotListRequest : BaseRequest
    {
        public long MachineId { get; set; }
    }
}
