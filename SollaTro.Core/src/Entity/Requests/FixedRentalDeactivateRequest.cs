/*
 * Request carrying an array of long machine ids, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class FixedRentalDeactivateRequest: BaseRequest
{
    public long[] ListMachineId { get; set; }
}
