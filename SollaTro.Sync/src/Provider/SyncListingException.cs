/*
 * An exception carrying a message and an optional inner exception that defaults to null.
 */
using System;

namespace SollaTro.Sync.Provider
{
    public class SyncListingException : Exception
    {
        public SyncListingException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
