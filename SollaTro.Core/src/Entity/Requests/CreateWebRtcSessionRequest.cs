/*
 * Request naming one machine by its long id, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class CreateWebRtcSessionRequest : BaseRequest
{
    public long MachineId { get; set; }
}
