/*
 * Identifies the ticket to accept by integer id.
 */
namespace SollaTro.Core.Entity.Requests.Ticket
{
    public class AcceptTicketRequest : BaseRequest
    {
        public int Id { get; set; }
    }
}
