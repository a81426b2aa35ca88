/*
 * Staking-point operations returning ExecutionResult: reading the active campaign from a
 * BaseRequest, the active time, policy, a user's transactions and stake balance, plus stake and
 * unstake transactions.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.StakingPoint;


namespace SollaTro.Core.Services.Interface;

public interface IStakingPointService
{
    ExecutionResult GetActiveCampaign(BaseRequest request);
    ExecutionResult GetActiveTime(GetActiveTimeRequest request);
    ExecutionResult GetActivePolicy(GetActivePolicyRequest request);
    ExecutionResult GetTransactionOfUser(GetTransactionOfUserRequest request);
    /// <summary>
    /// Stake and unstake use distinct request types, so the direction is fixed by the method
    /// called.
    /// </summary>
    ExecutionResult StakeTransaction(StakeTransactionRequest request);
    ExecutionResult UnstakeTransaction(UnstakeTransactionRequest request);
    ExecutionResult GetBalanceStake(GetBalanceStakeRequest request);
}
