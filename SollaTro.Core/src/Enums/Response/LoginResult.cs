/*
 * Login outcomes with explicit codes 1 to 8, including the two two-factor cases.
 */
namespace SollaTro.Core.Enums.Response;

public enum LoginResult
{
    SUCCESS = 1,
    EMAIL_NOT_VERIFY = 2,
    WRONG_PASSWORD = 3,
    BLOCKED = 4,
    ACCOUNT_NOT_EXIST = 5,
    DISABLED = 6,
    NEED_TWO_FACTOR_CODE = 7,
    TWO_FACTOR_CODE_FAILED = 8
}
