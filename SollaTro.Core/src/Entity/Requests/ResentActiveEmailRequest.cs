/*
 * Names the user to whom the activation email is resent.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class ResentActiveEmailRequest : BaseRequest
	{
		public string? User { get; set; }
	}
}
