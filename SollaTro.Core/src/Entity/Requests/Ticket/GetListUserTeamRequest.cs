/*
 * Asks for the users in one team, given by integer id.
 */
namespace SollaTro.Core.Entity.Requests.Ticket
{
    public class GetListUserTeamRequest : BaseRequest
    {
        public int TeamId { get; set; }
    }
}
