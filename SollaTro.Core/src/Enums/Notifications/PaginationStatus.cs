/*
 * Pagination filter: ALL is 0, ACTIVATED is 1 and DEACTIVATED is 2.
 */
namespace SollaTro.Core.Enums.Notifications;
public enum PaginationStatus
{
    ALL = 0,
    ACTIVATED,
    DEACTIVATED,
}
