/*
 * A request type with no fields of its own beyond those inherited from BaseRequest.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class GetAppSettingsRequest : BaseRequest
    {
    }
}
