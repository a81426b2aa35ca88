/*
 * Service kinds; ALL is 0, and the three services are 1 to 3.
 */
namespace SollaTro.Core.Enums.Rental;

public enum ServiceType
{
    ALL = 0,
    DORVONEX = 1,
    REMOTE_FARM = 2,
    CPUHUB = 3
}
