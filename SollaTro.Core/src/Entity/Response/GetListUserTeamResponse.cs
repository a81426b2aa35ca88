/*
 * User list in the success/error shape; result is a flat UserTicketEntity list with no paging.
 */
using SollaTro.Core.Entity.User;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetListUserTeamResponse : BaseTicketResponse
    {
        public List<UserTicketEntity> result { get; set; }
    }
}
