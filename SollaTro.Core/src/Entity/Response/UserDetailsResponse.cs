/*
 * Response wrapping one user support entity in Data.
 */
using SollaTro.Core.Entity.User;

namespace SollaTro.Core.Entity.Response;

public class UserDetailsResponse: BaseResponse
{
    public UserSupportEntity Data { get; set; }
}
