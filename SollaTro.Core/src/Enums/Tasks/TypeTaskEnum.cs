namespace SollaTro.Core.Enums.Tasks;

/// <summary>
/// Transfer task kind. UPLOAD is 1.
/// </summary>
public enum TypeTaskEnum
{
    UPLOAD = 1,
    DOWNLOAD,
    MOVE_TO,

    // Aliases: spellings the sync engine (002) uses, same values.
    Upload = UPLOAD,
    Download = DOWNLOAD,
}
