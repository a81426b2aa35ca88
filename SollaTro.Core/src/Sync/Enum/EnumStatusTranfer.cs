/*
 * Transfer states are numbered from PREPARING = 0 to EXCEPTION = 10, and the alias names below
 * reuse those numbers.
 */
using System;

namespace SollaTro.Core.Sync.Enum
{
    public enum EnumStatusTranfer
    {
        PREPARING,
        TRANFERING,
        SUCCEED,
        FAILED,
        PAUSE,
        RESUMED,
        STOP,
        ERROR,
        RETRYING,
        QUEUED,
        EXCEPTION,

        // Aliases: spellings the sync engine (002) uses, same values.
        STARTED = PREPARING,
        IN_PROGESS = TRANFERING,
        COMPLETED = SUCCEED,
        /// <summary>
        /// Finish and COMPLETED both equal SUCCEED (2), so ToString on that value may return any of
        /// the three names.
        /// </summary>
        Finish = SUCCEED,
        Cancel = STOP,
        PAUSED = PAUSE,
        ThucThi = TRANFERING,
    }
}
