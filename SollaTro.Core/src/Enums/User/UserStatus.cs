/*
 * Account states: ACTIVE 1, BLOCK 2 and DEACTIVE 3.
 */
namespace SollaTro.Core.Enums.User;
public enum UserStatus
{
    ACTIVE = 1,
    BLOCK,
    DEACTIVE
}
