/*
 * Covers staking points through one StakingPointService: campaign, active time and policy lookups,
 * a user's transactions, stake and unstake actions, and stake balance. Each method sets a new
 * CancellationTokenSource on the request and returns the service's ExecutionResult unchanged.
 * GetActiveCampaign takes the base BaseRequest, while the others take dedicated request types.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.StakingPoint;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Threading;

namespace SollaTro.Core.Business
{
    public class StakingPointManager : IStakingPointManager
    {
        /// <summary>
        /// Created once in the constructor and shared by all methods.
        /// </summary>
        private IStakingPointService stakingPointService;
        public StakingPointManager()
        {
            stakingPointService = new StakingPointService();
        }
        public ExecutionResult GetActiveCampaign(BaseRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return stakingPointService.GetActiveCampaign(request);
        }
        public ExecutionResult GetActiveTime(GetActiveTimeRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return stakingPointService.GetActiveTime(request);
        }
        public ExecutionResult GetActivePolicy(GetActivePolicyRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return stakingPointService.GetActivePolicy(request);
        }
        public ExecutionResult GetTransactionOfUser(GetTransactionOfUserRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return stakingPointService.GetTransactionOfUser(request);
        }
        /// <summary>
        /// Stake and unstake are separate methods with no shared state here. The manager does not
        /// check the balance before forwarding, so GetBalanceStake is a separate call for the
        /// caller.
        /// </summary>
        public ExecutionResult StakeTransaction(StakeTransactionRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return stakingPointService.StakeTransaction(request);
        }
        public ExecutionResult UnstakeTransaction(UnstakeTransactionRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return stakingPointService.UnstakeTransaction(request);
        }
        public ExecutionResult GetBalanceStake(GetBalanceStakeRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return stakingPointService.GetBalanceStake(request);
        }
    }
}
