/*
 * Staking kinds: LimitTime is 1 and UnlimitTime is 2, so 0 is unnamed.
 */
namespace SollaTro.Core.Enums.Staking;

public enum StakingType
{
    LimitTime = 1,
    UnlimitTime = 2
}
