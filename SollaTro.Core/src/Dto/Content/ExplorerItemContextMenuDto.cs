/*
 * Describes one context-menu entry for an explorer item. Setting TypeContextMenu maps the type to
 * a localization key through NameKey, looks up the display Name, and marks separator entries. Item
 * holds the owning item, which BaseItemTreeviewDto assigns after building its menu.
 */
using SollaTro.Core.Enums.Explorer;

namespace SollaTro.Core.Dto.Content;

public class ExplorerItemContextMenuDto : BaseContextMenuDto
{
    public IBaseItemDto Item { get; set; }

    private TypeItemContextMenuEnum _typeContextMenu;
    public string NameKey
    {
        get
        {
            // Any type not listed, including values outside the enum, maps to the Unknown key.
            return TypeContextMenu switch
            {
                TypeItemContextMenuEnum.OPEN =>  "TransferData.Menu.Open",
                TypeItemContextMenuEnum.DOWNLOAD =>  "TransferData.Menu.Download",
                TypeItemContextMenuEnum.REQUEST_DOWNLOAD =>  "TransferData.Menu.Request",
                TypeItemContextMenuEnum.MOVE_TO =>  "TransferData.Menu.MoveTo",
                TypeItemContextMenuEnum.CUT =>  "TransferData.Menu.Cut",
                TypeItemContextMenuEnum.COPY =>  "TransferData.Menu.Copy",
                TypeItemContextMenuEnum.PASTE =>  "TransferData.Menu.Paste",
                TypeItemContextMenuEnum.DELETE =>  "TransferData.Menu.Delete",
                TypeItemContextMenuEnum.RENAME =>  "TransferData.Menu.Rename",
                TypeItemContextMenuEnum.PROPERTIES =>  "TransferData.Menu.Properties",
                _ =>  "TransferData.Menu.Unknown"
            };
            
        }
    }

    public TypeItemContextMenuEnum TypeContextMenu
    {
        get => _typeContextMenu;
        set
        {
            _typeContextMenu = value;
            // Name and IsSeparator are derived only here, so they change only when the type is
            // assigned; no notification is raised for TypeContextMenu itself.
            ProcessDefault();
        }
    }


    private void ProcessDefault()
    {
        Name = Localization.Get(NameKey);
        IsSeparator = TypeContextMenu is TypeItemContextMenuEnum.OPEN or TypeItemContextMenuEnum.MOVE_TO or TypeItemContextMenuEnum.CUT or TypeItemContextMenuEnum.PROPERTIES;
    }
}
