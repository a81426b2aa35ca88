/*
 * Request naming one machine by an int id, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class DeleteImageMountingByMachineIdRequest : BaseRequest
{
    public int MachineId { get; set; }
}
