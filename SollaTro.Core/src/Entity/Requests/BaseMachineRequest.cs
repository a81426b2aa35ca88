/*
 * Base request that adds only a machine id to BaseRequest.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class BaseMachineRequest : BaseRequest
    {
        public long MachineId { get; set; }
    }
}
