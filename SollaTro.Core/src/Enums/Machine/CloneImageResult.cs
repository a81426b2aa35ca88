/*
 * Clone outcomes; values start at 1, so 0 matches no member.
 */
namespace SollaTro.Core.Enums.Machine;

public enum CloneImageResult
{
    SUCCESS = 1,
    BALANCE_NOT_ENOUGH,
    NO_DEPOSIT,
    LIMITED_IMAGE,
}
