/*
 * Names the user whose account is to be reactivated.
 */
namespace SollaTro.Core.Entity.Requests;

public class ReactivateAccountRequest: BaseRequest
{
    public string? User { get; set; }
}
