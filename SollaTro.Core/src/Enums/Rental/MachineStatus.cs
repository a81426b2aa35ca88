/*
 * Machine states with explicit, non-contiguous codes, and each state has a second spelling with
 * the same value. Casting an unlisted integer such as 4 gives an unnamed value, and Enum.IsDefined
 * returns false for it.
 */
namespace SollaTro.Core.Enums.Rental;

public enum MachineStatus
{
    ERROR = 1,
    RUNNING = 2,
    OFF = 3,
    SAVED = 6,
    OFF_FOR_CLONE = 8,
    STARTING = 10,
    RESET = 11,
    RESTARTING = 12,
    PROCESSING = 13,
    CREATING = 32773,
    SHUTTING_DOWN = 99999,
    NO_SUPPORT = 100000,

    // The app's spellings of the same states.
    Error = ERROR,
    Running = RUNNING,
    Off = OFF,
    Saved = SAVED,
    OffForClone = OFF_FOR_CLONE,
    Starting = STARTING,
    Resetting = RESET,
    Restarting = RESTARTING,
    Processing = PROCESSING,
    Creating = CREATING,
    ShuttingDown = SHUTTING_DOWN,
    NoSupport = NO_SUPPORT
}
