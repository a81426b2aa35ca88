/*
 * Extra-service request states with explicit codes, from ALL 0 through CLOSED 5.
 */
namespace SollaTro.Core.Enums.Rental.ExtraService;
public enum ExtraServiceStatus
{
    ALL = 0,
    PENDING = 1,
    IN_PROGRESS = 2,
    APPROVED = 3,
    REJECTED = 4,
    CLOSED = 5
}
