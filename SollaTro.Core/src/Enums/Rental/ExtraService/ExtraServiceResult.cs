/*
 * Extra-service request outcomes; CREATE_REQUEST_SUCCESS is 0, so it is the default value.
 */
namespace SollaTro.Core.Enums.Rental.ExtraService;

public enum ExtraServiceResult
{
    CREATE_REQUEST_SUCCESS = 0,
    VALUE_ERROR,
    REQUEST_ALREADY_EXIST,
    NOT_ALLOW_BECAUSE_NO_RECHARGE,
    ONLY_ALLOW_PRIME_USER
}
