/*
 * Response wrapping one user information entity in Data.
 */
using SollaTro.Core.Entity.User;

namespace SollaTro.Core.Entity.Response;

public class UserInformationResponse : BaseResponse
{
    public UserInformationEntity Data { get; set; }
}
