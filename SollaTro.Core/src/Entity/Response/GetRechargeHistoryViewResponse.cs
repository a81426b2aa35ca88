/*
 * Paged recharge history. Data wraps the TransactionHistoryEntity items with a PagingItem, the
 * same shape as the coupon history response.
 */
using SollaTro.Core.Entity.Payment;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetRechargeHistoryViewResponse : BaseResponse
    {
        public ObjectRechargeHistoryResponse Data { get; set; }
    }

    public class ObjectRechargeHistoryResponse
    {
        public List<TransactionHistoryEntity> Data { get; set; }
        public Common.PagingItem PagingItem { get; set; }
    }
}
