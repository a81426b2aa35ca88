/*
 * Response whose Data carries ValidateTwoFactorPIN and TwoFactorEnabled flags. Its data class
 * below declares the same two Boolean fields.
 */
namespace SollaTro.Core.Entity.Response;

public class PostDisableTwoFactorAuthenticationReponse : BaseResponse
{
    public PostEnableTwoFactorAuthenticationReponseData Data { get; set; }
}

public class PostDisableTwoFactorAuthenticationReponseData
{
    public Boolean ValidateTwoFactorPIN { get; set; }
    public Boolean TwoFactorEnabled { get; set; }
}
