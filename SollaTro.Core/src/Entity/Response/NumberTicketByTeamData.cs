/*
 * Ticket count for a team; TeamId is nullable, so a count can carry no team.
 */
namespace SollaTro.Core.Entity.Response
{
    public class NumberTicketByTeamData
    {
        public int? TeamId { get; set; }
        public int Number { get; set; }
    }
}
