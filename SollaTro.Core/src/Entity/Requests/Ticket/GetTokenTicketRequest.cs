/*
 * Login payload for a token endpoint: credentials, two-factor fields, return URL and captcha
 * response, with remember-client and single-sign-in defaulting to true. Each instance creates its
 * own CancellationTokenSource, which is excluded from Newtonsoft JSON serialization.
 */
using System.Threading;

namespace SollaTro.Core.Entity.Requests.Ticket
{
    public class GetTokenTicketRequest
    {
        public string userNameOrEmailAddress { get; set; }
        public string password { get; set; }
        public string twoFactorVerificationCode { get; set; }
        public string twoFactorRememberClientToken { get; set; }
        public string returnUrl { get; set; }
        public string captchaResponse { get; set; }
        public bool rememberClient { get; set; } = true;
        public bool singleSignIn { get; set; } = true;
        [Newtonsoft.Json.JsonIgnore]
        public CancellationTokenSource CancellationToken { get; set; } = new CancellationTokenSource();
    }
}
