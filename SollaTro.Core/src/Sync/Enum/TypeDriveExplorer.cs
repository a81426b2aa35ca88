/*
 * Drive side selector: INPUT = 0 is the default value, and OUTPUT = 1.
 */
using System;

namespace SollaTro.Core.Sync.Enum
{
    public enum TypeDriveExplorer
    {
        INPUT,
        OUTPUT
    }
}
