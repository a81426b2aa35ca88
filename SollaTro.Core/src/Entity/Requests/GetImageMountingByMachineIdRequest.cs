/*
 * Request naming one machine by an int id, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class GetImageMountingByMachineIdRequest : BaseRequest
{
    public int MachineId { get; set; }
}
