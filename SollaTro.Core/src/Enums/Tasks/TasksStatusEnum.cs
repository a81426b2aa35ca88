/*
 * Task list states, from INIT 0 through COMPLETED 8.
 */
namespace SollaTro.Core.Enums.Tasks;

public enum TasksStatusEnum
{
    INIT,
    WAITING,
    ANALYZING,
    RETRYING,
    RUNNING,
    RUNNING_WITH_ERROR,
    STOPED,
    FAILED,
    COMPLETED
}
