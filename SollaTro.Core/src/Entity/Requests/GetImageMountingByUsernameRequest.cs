/*
 * Adds no fields, so the token alone identifies the request.
 */
namespace SollaTro.Core.Entity.Requests;

public class GetImageMountingByUsernameRequest : BaseRequest
{
}
