/*
 * Outcome codes start at 1, so a default of 0 matches no member.
 */
namespace SollaTro.Core.Enums.Ai;

public enum StableDiffusionResult
{
    SUCCESS = 1,
    SERVER_BUSY = 2,
    USAGE_LIMIT_EXPIRED = 3,
    FAILED = 4,
    OTHER = 5,
    NOT_PERMISSION = 6
}
