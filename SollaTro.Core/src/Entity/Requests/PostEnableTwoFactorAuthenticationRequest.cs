/*
 * Carries a two-factor authentication code for the enable action.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class PostEnableTwoFactorAuthenticationRequest : BaseRequest
	{
		public string TwoFactorAuthentionCode { get; set; }
	}
}
