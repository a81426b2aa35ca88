/*
 * Login credentials with an optional two-factor code; default! leaves the non-nullable strings
 * null until the caller assigns them.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class LoginRequest : BaseRequest
    {  
        public string Username { get; set; } = default!;

        public string Password { get; set; } = default!;

        public string? TwoFactorAuthentionCode { get; set; }

        public string DeviceIdentificationId { get; set; } = default!;

        public string Ip { get; set; } = default!;
    }
}
