/*
 * Response adding no fields to BaseResponse.
 */
namespace SollaTro.Core.Entity.Response;

public class RegisterResponse : BaseResponse
{

}
