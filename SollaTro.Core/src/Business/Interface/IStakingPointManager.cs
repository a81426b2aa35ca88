/*
 * Declares the staking-point operations a manager must implement. Each takes one request object
 * and reports its outcome as an ExecutionResult rather than a typed value.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.StakingPoint;

namespace SollaTro.Core.Business.Interface;

/// <summary>
/// Staking campaign, active time, user transactions and stake or unstake operations.
/// </summary>
public interface IStakingPointManager
{
    /// <summary>
    /// Only this query takes the plain BaseRequest; every other operation here has its own request
    /// type.
    /// </summary>
    ExecutionResult GetActiveCampaign(BaseRequest request);
    ExecutionResult GetActiveTime(GetActiveTimeRequest request);
    ExecutionResult GetTransactionOfUser(GetTransactionOfUserRequest request);
    ExecutionResult StakeTransaction(StakeTransactionRequest request);
    ExecutionResult UnstakeTransaction(UnstakeTransactionRequest request);
    ExecutionResult GetActivePolicy(GetActivePolicyRequest request);
    ExecutionResult GetBalanceStake(GetBalanceStakeRequest request);
}
