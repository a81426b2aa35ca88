/*
 * Password-reset outcomes: SUCCESS is 1 and EMAIL_NOT_EXIST is 2.
 */
namespace SollaTro.Core.Enums.Response;

public enum ForgotPasswordResult
{
    SUCCESS = 1,
    EMAIL_NOT_EXIST = 2
}
