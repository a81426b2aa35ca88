/*
 * Chat list in the success/error shape. Its result pairs the LiveChatEntity list named friends
 * with a serverTime timestamp supplied by the responder.
 */
using SollaTro.Core.Entity.Livechat;
using System;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetListChatsTicketResponse : BaseTicketResponse
    {
        public ListChatsTicketResponseData result { get; set; }
    }
    public class ListChatsTicketResponseData
    {
        public DateTime serverTime { get; set; }
        public List<LiveChatEntity> friends { get; set; }
    }
}
