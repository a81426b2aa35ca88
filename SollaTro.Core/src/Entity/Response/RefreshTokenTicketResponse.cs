/*
 * Ticket-side token refresh result under a lower-case result property: the access token, its
 * encrypted form and a lifetime in seconds.
 */
using SollaTro.Core.Entity.User;
using SollaTro.Core.Entity.SupportPanel;

namespace SollaTro.Core.Entity.Response;

public class RefreshTokenTicketResponse : BaseTicketResponse
{
    public RefreshTokenTicketResponseData result { get; set; }
}

public class RefreshTokenTicketResponseData
{
    public string accessToken { get; set; }
    public string encryptedAccessToken { get; set; }
    public int expireInSeconds { get; set; }
}
