/*
 * Response whose Data nests a list of staking history entries together with a PagingItem for the
 * page returned.
 */
using SollaTro.Core.Entity.Staking;
using SollaTro.Core.Common;

namespace SollaTro.Core.Entity.Response;

public class GetStakingHistoryViewResponse : BaseResponse
{
    public ObjectStakingHistoryResponse Data { get; set; }
}

public class ObjectStakingHistoryResponse
{
    public List<StakingHistoryEntity> Data { get; set; }
    public PagingItem Pagination { get; set; }
}
