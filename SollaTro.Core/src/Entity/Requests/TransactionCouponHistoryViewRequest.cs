/*
 * Paged, searchable coupon transaction history query with a sort direction, a type filter and a
 * sort key.
 */
using SollaTro.Core.Enums.Rental.Transaction;
using System;
using System.Linq;

namespace SollaTro.Core.Entity.Requests
{
    public class TransactionCouponHistoryViewRequest : BaseRequest
    {
        public string QuerySearch { get; set; } = default!;

        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public string DirectionSort { get; set; } = default!;

        public TransactionCouponType Type { get; set; }

        public TransactionCouponOrderBy OrderBy { get; set; }

        /// <summary>
        /// Maps OrderBy to a fixed column name: TYPE gives A.PAYMENT_METHOD_ID, TRANSACTION_AT
        /// gives A.TRANSACTION_TIME, and any other value, including an unset enum, falls back to
        /// A.TRANSACTION_TIME.
        /// </summary>
        public string OrderByParam
        {
            get
            {
                switch (this.OrderBy)
                {
                    case TransactionCouponOrderBy.TYPE:
                        return "A.PAYMENT_METHOD_ID";
                    case TransactionCouponOrderBy.TRANSACTION_AT:
                        return "A.TRANSACTION_TIME";
                    default:
                        return "A.TRANSACTION_TIME";
                }
            }
        }
    }
}
