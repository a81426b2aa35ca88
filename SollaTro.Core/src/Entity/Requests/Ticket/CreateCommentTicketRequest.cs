/*
 * A comment description for a ticket, with an optional integer id.
 */
namespace SollaTro.Core.Entity.Requests.Ticket
{
    public class CreateCommentTicketRequest : BaseRequest
    {
        public int TicketId { get; set; }

        public string Description { get; set; } = default!;

        public int? Id { get; set; }
    }
}
