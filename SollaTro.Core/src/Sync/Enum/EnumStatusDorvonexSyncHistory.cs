namespace SollaTro.Core.Sync.Enum;

/// <summary>
/// Sync history status. STOP is 6, leaving a gap after ERROR.
/// </summary>
public enum EnumStatusDorvonexSyncHistory
{
    ANALYZING = 0,
    TRANSFERING = 1,
    COMPLETED = 2,
    ERROR = 3,
    STOP = 6,

    // Aliases: spellings the sync engine (002) uses, same values.
    InQueue = ANALYZING,
    ReadyToJob = TRANSFERING,
    Finish = COMPLETED,
}
