/*
 * Request with old, new and confirmation passwords. Nothing here checks that they match.
 */
namespace SollaTro.Core.Entity.Requests;

public class ChangePasswordRequest : BaseRequest
{
    public string OldPassword { get; set; }

    public string NewPassword { get; set; }

    public string ConfirmPassword { get; set; }
}
