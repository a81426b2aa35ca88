/*
 * Response that lists chat history conversations as ChatHistoryConversationEntity items in Data.
 */
using SollaTro.Core.Entity.Settings;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetListConversationChatwootResponse : BaseResponse
    {
        public List<ChatHistoryConversationEntity> Data { get; set; }
    }
}
