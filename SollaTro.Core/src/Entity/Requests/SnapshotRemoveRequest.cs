/*
 * Identifies the snapshot to remove by integer id.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class SnapshotRemoveRequest : BaseRequest
    {
        public int Id { get; set; }
    }
}
