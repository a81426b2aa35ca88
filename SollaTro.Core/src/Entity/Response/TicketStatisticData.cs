/*
 * Counts of new and processing tickets, held as strings rather than integers.
 */
namespace SollaTro.Core.Entity.Response
{
    public class TicketStatisticData
    {
        public string CountNew { get; set; }
        public string CountProcessing { get; set; }
    }
}
