/*
 * Converts a sync FileObject into an explorer item DTO by copying its fields, casting the numeric
 * status and choosing folder or file type.
 */
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;

namespace SollaTro.Core.Dto.TransferWithImage;

public class ExplorerTransferWithImageItemDto : BaseItemImageExplorerDto
{
    public static ExplorerTransferWithImageItemDto Map(FileObject result, DriveEnum driveType, EnumTranferServerType tranferType, bool showPathDetail = false)
    {
        // A null source yields null rather than an item.
        if (result == null)
        {
            return null;
        }

        var resultMap = new ExplorerTransferWithImageItemDto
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

        // A path whose last slash is its first character, such as "/Photos" or "/", is marked
        // CAN_NOT_DELETE_RENAME; Path must not be null here.
        if (resultMap.Path.LastIndexOf("/") == 0)
        {
            resultMap.Status = StatusItemEnum.CAN_NOT_DELETE_RENAME;
        }

        return resultMap;
    }
}
