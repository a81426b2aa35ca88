/*
 * Identifies the machine to reset by its long id.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class ResetMachineRequest : BaseRequest
    {
        public long MachineId { get; set; }
    }
}
