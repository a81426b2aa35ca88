/*
 * Same login fields as LoginRequest plus a list of MAC addresses; default! leaves the strings and
 * the list null until set.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class LoginSystemRequest : BaseRequest
	{
		public string UserName { get; set; } = default!;

		public string Password { get; set; } = default!;

		public string? TwoFactorAuthentionCode { get; set; }

		public string DeviceIdentificationId { get; set; } = default!;

		public string Ip { get; set; } = default!;

		public List<string> Macs { get; set; } = default!;
	}
}
