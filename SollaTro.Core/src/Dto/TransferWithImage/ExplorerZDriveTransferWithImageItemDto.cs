/*
 * Converts a sync FileObject into an explorer item for a transfer view, carrying drive, transfer
 * type, path, status, size and dates. Map returns null for a null object, maps IsFolder to FOLDER
 * or FILE, and casts the numeric status straight into StatusItemEnum. For a YDRIVE explorer whose
 * transfer type is AWSS3, it also drops the rename entry from the item's context menu.
 */
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;

namespace SollaTro.Core.Dto.TransferWithImage
{
    public class ExplorerZDriveTransferWithImageItemDto : BaseItemImageExplorerDto
    {
        public static ExplorerZDriveTransferWithImageItemDto Map(
            FileObject result,
            DriveEnum driveType,
            EnumTranferServerType tranferType,
            TypeExplorer typeExplorer,
            bool showPathDetail = false)
        {
            if (result == null) return null;

            var dto = new ExplorerZDriveTransferWithImageItemDto
            {
                Id = result.LocalId,
                TranferType = tranferType,
                ParentId = result.ParentId,
                DriveType = driveType,
                Path = result.Path,
                Status = (StatusItemEnum)result.Status,
                TypeItem = result.IsFolder ? TypeItemEnum.FOLDER : TypeItemEnum.FILE,
                Name = result.Name,
                FileExtension = result.ExtensionName,
                Size = result.Size,
                DateCreated = result.CreatedAt,
                DateModified = result.LastModified,
                ShowResultSearch = showPathDetail
            };

            // Only the first RENAME entry found is removed; every other combination of explorer
            // and transfer type keeps the menu unchanged.
            if (typeExplorer == TypeExplorer.YDRIVE && tranferType == EnumTranferServerType.AWSS3)
            {
                dto.ContextMenu.Remove(
                    dto.ContextMenu.Where(x => x.TypeContextMenu == TypeItemContextMenuEnum.RENAME).FirstOrDefault()
                );
            }

            return dto;
        }
    }
}
