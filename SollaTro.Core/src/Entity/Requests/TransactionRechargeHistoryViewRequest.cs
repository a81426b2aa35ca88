/*
 * Paged, searchable recharge history query with a sort direction, a type filter and a sort key.
 */
using SollaTro.Core.Enums.Rental.Transaction;
using System;
using System.Linq;

namespace SollaTro.Core.Entity.Requests
{
    public class TransactionRechargeHistoryViewRequest : BaseRequest
    {
        public string QuerySearch { get; set; } = default!;

        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public string DirectionSort { get; set; } = default!;

        public TransactionRechargeType Type { get; set; }

        public TransactionRechargeOrderBy OrderBy { get; set; }

        /// <summary>
        /// Maps OrderBy to a fixed column name: TYPE gives B.paymentMethodId, AMOUNT gives
        /// B.amount, LAST_UPDATED gives B.lastModifiedAt, and any other value also gives
        /// B.lastModifiedAt, so an unset or unknown enum still yields a column.
        /// </summary>
        public string OrderByParam
        {
            get
            {
                switch (this.OrderBy)
                {
                    case TransactionRechargeOrderBy.TYPE:
                        return "B.paymentMethodId";
                    case TransactionRechargeOrderBy.AMOUNT:
                        return "B.amount";
                    case TransactionRechargeOrderBy.LAST_UPDATED:
                        return "B.lastModifiedAt";
                    default:
                        return "B.lastModifiedAt";
                }
            }
        }
    }
}
