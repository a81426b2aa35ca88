/*
 * Shutdown response that returns a ShutdownDto in Data alongside the status fields.
 */
using SollaTro.Core.Dto.Machine;
namespace SollaTro.Core.Entity.Response
{
    public class ShutdownMachineResponse : BaseResponse
    {
        public ShutdownDto Data { get; set; }
    }
}
