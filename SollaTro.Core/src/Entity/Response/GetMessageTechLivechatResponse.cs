/*
 * Paged tech live-chat messages. Data wraps the TechLivechatEntity items with a PagingItem, so
 * callers reach the items through Data.Data.
 */
using SollaTro.Core.Entity.Livechat;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetMessageTechLivechatResponse : BaseResponse
    {
        public GetMessageTechLivechatResponseData Data { get; set; }
    }
    public class GetMessageTechLivechatResponseData
    {
        public List<TechLivechatEntity> Data { get; set; }
        public Common.PagingItem PagingItem { get; set; }
    }
}
