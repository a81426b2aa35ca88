/*
 * Ticket statistics in the success/error shape. Each entry carries an id, a name and its integer
 * count.
 */
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetTicketStatisticResponse : BaseTicketResponse
    {
        public List<TicketStatisticResponseData> result { get; set; }
    }
    public class TicketStatisticResponseData
    {
        public int id { get; set; }
        public string name { get; set; }
        public int count { get; set; }
    }
}
