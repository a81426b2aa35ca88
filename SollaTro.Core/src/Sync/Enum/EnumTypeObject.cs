using System;

namespace SollaTro.Core.Sync.Enum
{
    /// <summary>
    /// ALL is 0, so a default filter matches both files and folders.
    /// </summary>
    public enum EnumTypeObject
    {
        ALL,
        FILE,
        FOLDER,

        // Aliases: spellings the sync engine (002) uses, same values.
        FileOnly = FILE,
        FolderOnly = FOLDER,
    }
}
