/*
 * Bulk actions on the job list context menu, from START_ALL 0 through MOVE_DOWN 8.
 */
namespace SollaTro.Core.Enums.Tasks;
public enum TypeJobContextMenuEnum
{
    START_ALL,
    PAUSE_ALL,
    RESUME_ALL,
    CANCEL_ALL,
    RETRY_ALL,
    CLEAR_COMPLETED,
    CLEAR_FAILED,
    MOVE_UP,
    MOVE_DOWN,
}
