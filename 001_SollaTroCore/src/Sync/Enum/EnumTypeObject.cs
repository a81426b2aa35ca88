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
        FOLDER
    }
}
