/*
 * Response wrapping one LoginDataSystem value in Data.
 */
namespace SollaTro.Core.Entity.Response;

public class UserInformationAdminResponse : BaseResponse
{
    public LoginDataSystem Data { get; set; }
}
