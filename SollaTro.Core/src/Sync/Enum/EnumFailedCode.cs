namespace SollaTro.Core.Sync.Enum;

/// <summary>
/// Reason a sync item failed; NULL (0) means no failure recorded.
/// </summary>
public enum EnumFailedCode
{
    NULL = 0,
    DISCONNECTED_NETWORK = 1,
    FILE_NOT_EXIST = 2,
    FILE_IN_USE = 3,

    // Aliases: spellings the sync engine (002) uses, same values.
    ConnectionInterrupted = DISCONNECTED_NETWORK,
    FileMoved = FILE_NOT_EXIST,
    FileInUse = FILE_IN_USE,
    UnknownError = NULL,
}
