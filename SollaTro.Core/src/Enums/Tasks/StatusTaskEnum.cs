namespace SollaTro.Core.Enums.Tasks;
/// <summary>
/// Per-task state. Values count from zero and COMPLETED is last.
/// </summary>
public enum StatusTaskEnum
{
    RUNNING,
    ANALYZING,
    STOPED,
    RETRYING,
    WAITING,
    CANCELLED,
    FAILED,
    UNKNOWN,
    COMPLETED,

    // Aliases: spellings the sync engine (002) uses, same values.
    IN_PROGESS = RUNNING,
    ERROR = FAILED,
    Failed = FAILED,
    Finish = COMPLETED,
}
