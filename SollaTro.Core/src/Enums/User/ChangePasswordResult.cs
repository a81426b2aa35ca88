/*
 * Password-change outcomes: SUCCESS is 1 and OLD_PASSWORD_INVALID is 2.
 */
namespace SollaTro.Core.Enums.User;

public enum ChangePasswordResult
{
    SUCCESS = 1,
    OLD_PASSWORD_INVALID = 2
}
