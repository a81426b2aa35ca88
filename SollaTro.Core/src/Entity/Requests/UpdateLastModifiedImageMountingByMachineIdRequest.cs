/*
 * Identifies by integer id the machine to update.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class UpdateLastModifiedImageMountingByMachineIdRequest : BaseRequest
    {
        public int MachineId { get; set; }
    }
}
