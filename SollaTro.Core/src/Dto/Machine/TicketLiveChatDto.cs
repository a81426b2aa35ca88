/*
 * Maps a live-chat conversation entry to a list-item DTO. A conversation with a friend group id
 * counts as a ticket, and its Id is read from the "#number" in the full name; otherwise Id is the
 * friend's user id. Map also builds a profile-picture URL with the escaped auth token and a
 * pipe-joined display string.
 */
using System;
using System.Linq;
using log4net;
using log4net.Config;
using SollaTro.Core.Entity.Settings;
using SollaTro.Core.Entity.Livechat;

namespace SollaTro.Core.Dto.Machine
{
    public class TicketLiveChatDto
    {
        public int? FriendUserId { get; set; }

        public int? FriendTenantId { get; set; }

        public string FriendUserName { get; set; }

        public string FriendFullName { get; set; }
        public string FriendTenancyName { get; set; }
        public string FriendProfilePictureId { get; set; }

        public int UnreadMessageCount { get; set; }

        public bool IsOnline { get; set; }
        public int? State { get; set; }
        public int? FriendGroupTenantId { get; set; }
        public int? FriendGroupId { get; set; }
        public bool IsTicket { get; set; }
        public int? Id { get; set; }
        public bool IsChoose { get; set; }
        public string AvatarUser { get; set; }
        public string ParamShow { get; set; }

        public static TicketLiveChatDto Map(LiveChatEntity result, string token)
        {
            if (result == null)
            {
                return null;
            }

            string api_url = $"{AccountDto.ApiUrl}/Profile/GetProfilePictureByUser";

            string encAuthToken = string.Empty;
            if (!string.IsNullOrEmpty(token))
            {
                encAuthToken = Uri.EscapeDataString(token);
            }

            // Example: full name "Ticket #12", user name "abc" and 3 unread messages give IsTicket
            // true, Id 12 and ParamShow "Ticket #12|abc|3".
            TicketLiveChatDto ticketLiveChatModel = new TicketLiveChatDto
            {
                FriendUserId = result.friendUserId,
                FriendTenantId = result.friendTenantId,
                FriendUserName = result.friendUserName,
                FriendFullName = result.friendFullName,
                FriendTenancyName = result.friendTenancyName,
                FriendProfilePictureId = result.friendProfilePictureId,
                UnreadMessageCount = result.unreadMessageCount,
                IsOnline = result.isOnline,
                State = result.state,
                FriendGroupTenantId = result.friendGroupTenantId,
                FriendGroupId = result.friendGroupId,
                IsTicket = result.friendGroupId.HasValue ? true : false,
                Id = result.friendGroupId.HasValue ? GetTicketId(result.friendFullName) : result.friendUserId,
                AvatarUser = $"{api_url}?userId={result.friendUserId}&enc_auth_token={encAuthToken}",
                ParamShow = $"{result.friendFullName}|{result.friendUserName}|{result.unreadMessageCount}"
            };

            return ticketLiveChatModel;            
        }

        /// <summary>
        /// Splits the title on single spaces, takes the first word that contains '#', removes every
        /// '#' and parses the rest as an int. "Help #42 now" gives 42, and a title with no such
        /// word gives null. A word such as "#4a", or a null title, throws instead.
        /// </summary>
        public static int? GetTicketId(string title)
        {
            string s = title.Split(' ').FirstOrDefault(x => x.Contains("#"));
            if (s is not null)
            {
                return int.Parse(s.Replace("#", ""));
            }

            return null;
        }
    }
}
