/*
 * Ticket listing in the success/error shape. Its result holds the TicketEntity items next to a
 * separate integer totalCount.
 */
using SollaTro.Core.Entity.User;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetAllTicketResponse : BaseTicketResponse
    {
        public AllTicketResponseData result { get; set; }
    }
    public class AllTicketResponseData
    {
        public List<TicketEntity> items { get; set; }
        public int totalCount { get; set; }
    }
}
