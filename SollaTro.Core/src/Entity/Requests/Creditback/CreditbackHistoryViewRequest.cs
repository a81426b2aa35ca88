/*
 * Paged request for creditback history, adding an integer sort order to the base pagination.
 */
namespace SollaTro.Core.Entity.Requests.Creditback
{
    public class CreditbackHistoryViewRequest : BaseRequest
    {
        public CreditbackHistoryViewPagination Pagination { get; set; }
    }

    public class CreditbackHistoryViewPagination : BasePagination
    {
        public int OrderBy { get; set; }
    }
}
