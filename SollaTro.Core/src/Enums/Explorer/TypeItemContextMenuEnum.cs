/*
 * Actions an explorer item's context menu offers, OPEN (0) through PROPERTIES (9).
 */
namespace SollaTro.Core.Enums.Explorer;

public enum TypeItemContextMenuEnum
{
    OPEN,
    DOWNLOAD,
    REQUEST_DOWNLOAD,
    MOVE_TO,
    CUT,
    COPY,
    PASTE,
    DELETE,
    RENAME,
    PROPERTIES
}
