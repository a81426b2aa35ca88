/*
 * Ticket timeline event kinds, from CREATE 1 through ACCEPT 7.
 */
namespace SollaTro.Core.Enums.Ticket;

public enum TimelineType
{
    CREATE = 1,
    UPDATE,
    DELETE,
    CHANGE_STATUS,
    ADD_COMMENT,
    FORWARD,
    ACCEPT,


}
