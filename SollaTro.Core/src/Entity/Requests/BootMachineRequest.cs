/*
 * Request naming one machine by its long id, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class BootMachineRequest: BaseRequest
{
    public long MachineId { get; set; }
}
