/*
 * Request to unstake, identifying the staking transaction by its Guid.
 */
using System;

namespace SollaTro.Core.Entity.Requests.StakingPoint
{
    public class UnstakeTransactionRequest : BaseRequest
    {
        public Guid TransId { get; set; }
    }
}
