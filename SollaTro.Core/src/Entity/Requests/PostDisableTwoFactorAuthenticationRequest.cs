/*
 * Carries a two-factor authentication code for the disable action.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class PostDisableTwoFactorAuthenticationRequest : BaseRequest
	{
		public string TwoFactorAuthentionCode { get; set; }
	}
}
