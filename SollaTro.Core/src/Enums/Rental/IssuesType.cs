/*
 * Reported issue kinds numbered from 1, with OTHER as 5.
 */
namespace SollaTro.Core.Enums.Rental;

public enum IssuesType
{
    UNABLE_TO_CONNECT = 1,
    BLACK_SCREEN,
    CANT_CONNECT_Z_DRIVE,
    NO_DATA_FOUND_ON_Z_DRIVE,
    OTHER,

}
