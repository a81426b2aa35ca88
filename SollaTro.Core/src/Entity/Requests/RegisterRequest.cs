namespace SollaTro.Core.Entity.Requests;

/// <summary>
/// Creates an account; Region carries the country code.
/// </summary>
public class RegisterRequest : BaseRequest
{
    public string Username { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string Password { get; set; }
    public string Region { get; set; }
    public string AffiliateId { get; set; }
}
