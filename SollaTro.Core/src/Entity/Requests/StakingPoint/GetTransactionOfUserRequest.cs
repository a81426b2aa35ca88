/*
 * Paged, searchable request for a user's staking transactions, with sort column and direction
 * given as strings.
 */
namespace SollaTro.Core.Entity.Requests.StakingPoint
{
    public class GetTransactionOfUserRequest : BaseRequest
    {
        public string QuerySearch { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public string OrderBy { get; set; }
        public string DirectionSort { get; set; }
    }
}
