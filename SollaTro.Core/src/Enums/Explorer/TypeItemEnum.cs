namespace SollaTro.Core.Enums.Explorer;

/// <summary>
/// Kind of explorer entry. Not the same type as the Helper.Enum TypeItemEnum.
/// </summary>
public enum TypeItemEnum
{
    DRIVE,
    DRIVE_INPUT,
    DRIVE_OUTPUT,
    FOLDER,
    FILE,

    // Aliases: spellings the sync engine (002) uses, same values.
    Folder = FOLDER,
}
