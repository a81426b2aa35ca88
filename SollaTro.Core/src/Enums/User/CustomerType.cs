/*
 * Customer kinds: PERSONAL is 1 and BUSINESS is 2, so 0 is unnamed.
 */
namespace SollaTro.Core.Enums.User;

public enum CustomerType
{
    PERSONAL = 1,
    BUSINESS
}
