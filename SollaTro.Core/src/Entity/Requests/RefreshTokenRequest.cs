/*
 * Carries a refresh token, which defaults to an empty string rather than null.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class RefreshTokenRequest : BaseRequest
	{
		public string RefreshToken { get; set; } = string.Empty;
	}
}
