/*
 * Changes a ticket's status with a comment; its property names are in lower camel case.
 */
using SollaTro.Core.Enums.SupportPanel;

namespace SollaTro.Core.Entity.Requests
{
	public class UpdateStatusTicketRequest : BaseRequest
	{
		public int ticketId { get; set; }

		public TicketStatusEnum ticketStatusId { get; set; }

		public string comment { get; set; }
	}
}
