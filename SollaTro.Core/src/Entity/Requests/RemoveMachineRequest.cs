/*
 * Identifies the machine to remove by its long id.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class RemoveMachineRequest : BaseRequest
    {
        public long MachineId { get; set; }
    }
}
