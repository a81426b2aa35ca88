/*
 * Identifies the ticket to view by integer id.
 */
namespace SollaTro.Core.Entity.Requests.Ticket
{
    public class GetTicketForViewRequest : BaseRequest
    {
        public int Id { get; set; }
    }
}
