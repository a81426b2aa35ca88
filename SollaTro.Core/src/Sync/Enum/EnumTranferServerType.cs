using System;

namespace SollaTro.Core.Sync.Enum
{
    /// <summary>
    /// Implicit values: SFTP is 0, AWSS3 is 1; inserting members shifts them.
    /// </summary>
    public enum EnumTranferServerType
    {
        SFTP,
        AWSS3,
        LOCAL,
        Agent,
        GCS,

        // Aliases: spellings the sync engine (002) uses, same values.
        Sftp = SFTP,
        S3 = AWSS3,
    }
}
