/*
 * Response holding a single TicketEntity in result, in the success/error shape.
 */
using SollaTro.Core.Entity.User;

namespace SollaTro.Core.Entity.Response
{
    public class GetTicketForViewResponse : BaseTicketResponse
    {
        public TicketEntity result { get; set; }
    }
}
