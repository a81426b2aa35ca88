/*
 * Response that returns one MachineSupportEntity in Data.
 */
using SollaTro.Core.Entity.Machine;
namespace SollaTro.Core.Entity.Response
{
    public class MachineDetailsResponse : BaseResponse
    {
        public MachineSupportEntity Data { get; set; }
    }
}
