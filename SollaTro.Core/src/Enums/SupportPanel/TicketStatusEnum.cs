/*
 * Ticket states in order, from CREATED 1 through CLOSED 7.
 */
namespace SollaTro.Core.Enums.SupportPanel;

public enum TicketStatusEnum
{
    CREATED = 1,
    NEW,
    IN_PROGRESS,
    ON_HOLD,
    REJECTED,
    RESOLVED,
    CLOSED
}
