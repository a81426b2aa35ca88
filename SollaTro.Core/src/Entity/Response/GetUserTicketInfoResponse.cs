/*
 * User profile response in the success/error shape, nested two levels deep. result.user holds the
 * email, profile picture id, id, user name, name and surname, all as strings, so id is not numeric
 * here.
 */
using SollaTro.Core.Entity.User;

namespace SollaTro.Core.Entity.Response
{
    public class GetUserTicketInfoResponse : BaseTicketResponse
    {
        public UserTicketInfoResponseData result { get; set; }
    }
    public class UserTicketInfoResponseData
    {
        public UserTicketInfoResponseDataUser user { get; set; }
    }
    public class UserTicketInfoResponseDataUser
    {
        public string emailAddress { get; set; }
        public string profilePictureId { get; set; }
        public string id { get; set; }
        public string userName { get; set; }
        public string name { get; set; }
        public string surname { get; set; }
    }
}
