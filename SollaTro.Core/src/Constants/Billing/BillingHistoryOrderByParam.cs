/*
 * Sort expressions for billing history; POINT_USED orders by the sum of two charge columns.
 */
namespace SollaTro.Core.Constants.Billing
{
     public class BillingHistoryOrderByParam
    {
        public const string TYPE = "A.FIXED_RENTAL";
        public const string POINT_USED = "(A.TRANS_CHARGED + A.CREDIT_POINT_CHARGED)";
        public const string CREATED_AT = "A.TRANS_AT";
    }
}
