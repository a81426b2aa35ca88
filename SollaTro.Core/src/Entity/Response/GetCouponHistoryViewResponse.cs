/*
 * Paged coupon history. Data wraps the TransactionHistoryEntity items with a PagingItem, the same
 * shape as the recharge history response.
 */
using SollaTro.Core.Entity.Payment;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetCouponHistoryViewResponse : BaseResponse
    {
        public ObjectCouponHistoryResponse Data { get; set; }
    }

    public class ObjectCouponHistoryResponse
    {
        public List<TransactionHistoryEntity> Data { get; set; }
        public Common.PagingItem PagingItem { get; set; }
    }
}
