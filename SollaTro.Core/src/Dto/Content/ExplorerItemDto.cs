/*
 * Maps a sync FileObject into an explorer item, copying its identity, location, size and
 * timestamps and translating its folder and status values into explorer enums. A null input yields
 * null.
 */
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;

namespace SollaTro.Core.Dto.Content;

public class ExplorerItemDto : BaseItemDto
{
   public static ExplorerItemDto Map(FileObject result, DriveEnum driveType, EnumTranferServerType tranferType, bool showPathDetail = false)
    {
        if (result == null)
        {
            return null;
        }
            
        return new ExplorerItemDto
        {
            Id = result.LocalId,
            TranferType = tranferType,
            ParentId  = result.ParentId,
            DriveType = driveType,
            Path = result.Path,
            Status = (StatusItemEnum)result.Status,
            TypeItem = result.IsFolder ? TypeItemEnum.FOLDER : TypeItemEnum.FILE,
            Name = result.Name,
            FileExtension = result.ExtensionName,
            Size = result.Size,
            DateCreated = result.CreatedAt,
            DateModified = result.LastModified,
            ShowResultSearch = showPathDetail,
        };
    }
}
