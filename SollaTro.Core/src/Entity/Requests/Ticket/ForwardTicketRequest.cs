/*
 * Forwards a ticket to another user with a comment; Comment starts null through default!.
 */
namespace SollaTro.Core.Entity.Requests.Ticket
{
    public class ForwardTicketRequest : BaseRequest
    {
        public int TicketId { get; set; }

        public int UserId { get; set; }

        public string Comment { get; set; } = default!;
    }
}
