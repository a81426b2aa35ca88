/*
 * Transfer mode choice: Auto = 0 is the default for unset fields.
 */
using System;

namespace SollaTro.Core.Sync.Enum
{
    public enum EnumTransferTypeMode
    {
        Auto,
        Sftp,
        S3
    }
}
