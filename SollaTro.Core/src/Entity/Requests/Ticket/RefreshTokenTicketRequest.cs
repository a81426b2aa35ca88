/*
 * Carries the refresh token string used to request a new token.
 */
namespace SollaTro.Core.Entity.Requests.Ticket
{
    public class RefreshTokenTicketRequest
    {
        public string RefreshToken { get; set; }
    }
}
