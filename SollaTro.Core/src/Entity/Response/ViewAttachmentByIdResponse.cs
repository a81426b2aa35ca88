/*
 * Ticket-side response whose lower-case result property holds one string.
 */
using SollaTro.Core.Entity.User;
using SollaTro.Core.Entity.SupportPanel;

namespace SollaTro.Core.Entity.Response;

public class ViewAttachmentByIdResponse : BaseTicketResponse
{
    public string result { get; set; }
}
