/*
 * Snapshot context-menu actions: MODIFY 0 and REMOVE 1.
 */
namespace SollaTro.Core.Enums.Tasks;
public enum SnapshotContextMenuEnum
{
    MODIFY,
    REMOVE,
}
