/*
 * Per-team ticket counts in the success/error shape. Each entry carries the team id, the team name
 * and its integer count.
 */
using System.Collections.Generic;
namespace SollaTro.Core.Entity.Response
{
    public class GetNumberTicketByTeamResponse : BaseTicketResponse
    {
        public List<NumberTicketByTeamResponseData> result { get; set; }
    }
    public class NumberTicketByTeamResponseData
    {
        public int id { get; set; }
        public string name { get; set; }
        public int count { get; set; }
    }

}
