/*
 * Request carrying one email address, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class ForgotPasswordRequest : BaseRequest
{
    public string Email { get; set; }
}
