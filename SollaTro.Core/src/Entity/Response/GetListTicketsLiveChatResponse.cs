/*
 * Live-chat ticket list that uses the BaseResponse shape rather than BaseTicketResponse.
 */
using SollaTro.Core.Entity.Livechat;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetListTicketsLiveChatResponse : BaseResponse
    {
        public List<TicketLiveChatEntity> Data { get; set; }
    }
}
