/*
 * Per-task context-menu actions, from START 0 through REMOVE 10.
 */
namespace SollaTro.Core.Enums.Tasks;
public enum TypeTaskContextMenuEnum
{
    START,
    PAUSE,
    RESUME,
    CANCEL,
    RETRY,
    CLEAR_COMPLETED,
    CLEAR_FAILED,
    MOVE_UP,
    MOVE_DOWN,
    FORCE_START,
    REMOVE,
}
