/*
 * Snapshot states; SAVED is 0 and therefore the default value.
 */
namespace SollaTro.Core.Enums.Machine;

public enum SnapshotStatus
{
    SAVED,
    CREATING,
    SUCCEED,
    ERROR,
    RESTORING,
    REQUEST
}
