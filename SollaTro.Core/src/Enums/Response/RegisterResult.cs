/*
 * Registration outcomes, from SUCCESS 1 through WEAK_PASSWORD 4.
 */
namespace SollaTro.Core.Enums.Response;

public enum RegisterResult
{
    SUCCESS = 1, 
    USERNAME_EXIST = 2, 
    EMAIL_EXIST = 3, 
    WEAK_PASSWORD = 4
}
