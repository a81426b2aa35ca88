/*
 * Adds no fields and carries only the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class GetDetectChangeItemRequest: BaseRequest
{
}
