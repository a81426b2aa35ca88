/*
 * Paged billing history. Data wraps the BillingHistoryDto items with a PagingItem, so callers
 * reach the items through Data.Data.
 */
using SollaTro.Core.Dto.Billing;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetBillingHistoryViewResponse : BaseResponse
    {
        public ObjectDataResponse Data { get; set; }
    }

    public class ObjectDataResponse
    {
        public List<BillingHistoryDto> Data { get; set; }
        public Common.PagingItem PagingItem { get; set; }
    }
}
