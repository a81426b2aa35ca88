/*
 * Response that lists chat history messages as ChatHistoryMessageEntity items in Data.
 */
using SollaTro.Core.Entity.Settings;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetListMessageChatwootResponse : BaseResponse
    {
        public List<ChatHistoryMessageEntity> Data { get; set; }
    }
}
