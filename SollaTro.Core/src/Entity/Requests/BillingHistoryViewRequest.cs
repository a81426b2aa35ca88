/*
 * Request for one page of billing history, filtered by type. OrderByParam turns the OrderBy enum
 * into a sort expression.
 */
using SollaTro.Core.Enums.Rental.Billing;

namespace SollaTro.Core.Entity.Requests;

public class BillingHistoryViewRequest : BaseRequest
{
    public string? QuerySearch { get; set; }
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
    public string? DirectionSort { get; set; }
    public BillingHistoryType Type { get; set; }
    public BillingHistoryOrderBy OrderBy { get; set; }
    /// <summary>
    /// Returns one of fixed strings picked by the enum. For example POINT_USED gives the sum of the
    /// two charged columns, and CREATED_AT or any unmatched value gives A.TRANS_AT.
    /// </summary>
    public string OrderByParam
    {
        get
        {
            return OrderBy switch
            {
                BillingHistoryOrderBy.TYPE => "A.FIXED_RENTAL",
                BillingHistoryOrderBy.POINT_USED => "(A.TRANS_CHARGED + A.CREDIT_POINT_CHARGED)",
                BillingHistoryOrderBy.CREATED_AT => "A.TRANS_AT",
                _ => "A.TRANS_AT"
            };
        }
    }
}
