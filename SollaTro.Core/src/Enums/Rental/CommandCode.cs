/*
 * Machine commands; codes 5 and 7 are unused, and NONE is 9, not 0.
 */
namespace SollaTro.Core.Enums.Rental;

public enum CommandCode
{
    CREATE = 0,
    BOOT,
    SHUTDOWN,
    REMOVE,
    RESTART,
    RESET = 6,
    CLONE = 8,
    NONE,
}
