/*
 * Shutdown kinds: NORMAL is 1 and TO_CLONE is 2, so 0 has no name.
 */
namespace SollaTro.Core.Enums.Machine;
public enum ShutdownType
{
    NORMAL = 1,
    TO_CLONE,
}
