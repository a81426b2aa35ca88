/*
 * Defines a snapshot context-menu entry labeled by its type and tagged with the id of the snapshot
 * it acts on.
 */
namespace SollaTro.Core.Dto.Content.Machine;

using SollaTro.Core.Enums.Tasks;

public class SnapshotContextMenuDto : BaseContextMenuDto
{
    private SnapshotContextMenuEnum _typeContextMenu;

    public int SnapshotId { get; set; }

    public SnapshotContextMenuEnum TypeContextMenu
    {
        get
        {
            return this._typeContextMenu;
        }

        set
        {
            this._typeContextMenu = value;
            this.ProcessDefault();
        }
    }

    private void ProcessDefault()
    {
        // There is no default branch, so a type other than MODIFY or REMOVE leaves Name as it was
        // instead of setting a fallback label.
        switch (TypeContextMenu)
        {
            case SnapshotContextMenuEnum.MODIFY:
                Name = "Modify";
                break;

            case SnapshotContextMenuEnum.REMOVE:
                Name = "Remove";
                break;
        }
    }
}
