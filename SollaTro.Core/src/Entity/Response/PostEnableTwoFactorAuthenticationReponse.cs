/*
 * Response whose Data carries two Boolean flags, ValidateTwoFactorPIN and TwoFactorEnabled.
 */
namespace SollaTro.Core.Entity.Response;

public class PostEnableTwoFactorAuthenticationReponse: BaseResponse
{
    public PostEnableTwoFactorAuthenticationReponseData Data { get; set; }
}

public class PostEnableTwoFactorAuthenticationReponseData
{
    public Boolean ValidateTwoFactorPIN { get; set; }
    public Boolean TwoFactorEnabled { get; set; }
}
