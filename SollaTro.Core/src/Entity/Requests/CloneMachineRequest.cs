/*
 * Names a source machine and how many copies to make of it.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class CloneMachineRequest : BaseRequest
    {
        public long MachineId { get; set; }

        public int NumberOfCopy { get; set; }
    }
}
