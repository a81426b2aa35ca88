using System;

namespace SollaTro.Core.Sync.Enum
{
    /// <summary>
    /// UPLOAD is 0, so a default direction of this type is upload.
    /// </summary>
    public enum EnumTypeTranfer
    {
        UPLOAD,
        DOWNLOAD
    }
}
