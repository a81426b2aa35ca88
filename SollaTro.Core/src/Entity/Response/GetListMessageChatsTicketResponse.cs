/*
 * Message list in the success/error shape. Its result wraps LiveChatMessageEntity items and,
 * unlike the other ticket listings, has no totalCount.
 */
using SollaTro.Core.Entity.Settings;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetListMessageChatsTicketResponse : BaseTicketResponse
    {
        public ListMessageChatsTicketResponseData result { get; set; }
    }
    public class ListMessageChatsTicketResponseData
    {
        public List<LiveChatMessageEntity> items { get; set; }
    }
}
