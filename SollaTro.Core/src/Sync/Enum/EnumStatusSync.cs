/*
 * Sync job states, numbered from Not_Init = 0 to Canceled = 7.
 */
using System;

namespace SollaTro.Core.Sync.Enum
{
    public enum EnumStatusSync
    {
        Not_Init,
        Initialized,
        Scheduled,
        Processing,
        Succeeded,
        Failed,
        Awaiting,
        Canceled
    }
}
