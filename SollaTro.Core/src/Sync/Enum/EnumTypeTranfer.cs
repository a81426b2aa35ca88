using System;

namespace SollaTro.Core.Sync.Enum
{
    /// <summary>
    /// UPLOAD is 0, so a default direction of this type is upload.
    /// </summary>
    public enum EnumTypeTranfer
    {
        UPLOAD,
        DOWNLOAD,

        // Aliases: spellings the sync engine (002) uses, same values.
        Upload = UPLOAD,
        Download = DOWNLOAD,
    }
}
