/*
 * Machine id for checking whether a snapshot may be created.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class SnapshotCheckConditionalCreateRequest : BaseRequest
    {
        public long MachineId { get; set; }
    }
}
