/*
 * Names a new snapshot of a machine, with an optional description.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class SnapshotCreateRequest : BaseRequest
    {
        public string Name { get; set; }

        public string? Description { get; set; }

        public long MachineId { get; set; }
    }
}
