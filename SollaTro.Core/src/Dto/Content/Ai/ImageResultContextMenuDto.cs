/*
 * Defines a context-menu entry for an AI image result, whose label follows from the type assigned
 * to it.
 */
namespace SollaTro.Core.Dto.Content.Ai;

using SollaTro.Core.Enums.Ai;

public class ImageResultContextMenuDto : BaseContextMenuDto
{
    private TypeAiResultContextMenuEnum _typeContextMenu;

    public TypeAiResultContextMenuEnum TypeContextMenu
    {
        get
        {
            return this._typeContextMenu;
        }

        set
        {
            this._typeContextMenu = value;
            // Assigning the type rewrites Name at once, so a Name set before TypeContextMenu in an
            // initializer is overwritten. Any type other than the two download types gets "...".
            this.ProcessDefault();
        }
    }

    private void ProcessDefault()
    {
        switch (this.TypeContextMenu)
        {
            case TypeAiResultContextMenuEnum.DOWNLOAD:
                this.Name = "Download This";
                break;
            case TypeAiResultContextMenuEnum.DOWNLOAD_ALL:
                this.Name = "Download All";
                break;
            default:
                this.Name = "...";
                break;
        }
    }
}
