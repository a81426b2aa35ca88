/*
 * Identifies the machine to restart by its long id.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class RestartMachineRequest : BaseRequest
    {
        public long MachineId { get; set; }
    }
}
