/*
 * Tree-view node for a cloud file or folder, with observable children, expansion and selection
 * state, plus a factory that builds a node from a FileObject.
 */
using System.Collections.ObjectModel;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;

namespace SollaTro.Core.Dto.Content.TreeFolder
{
    public class CloudItemDto : BaseItemTreeviewDto
    {
        private ObservableCollection<CloudItemDto> _childs;
        private bool _isExpanded;
        private bool _isSelected;

        public ObservableCollection<CloudItemDto> Childs
        {
            get => _childs;
            set
            {
                _childs = value;
                OnPropertyChanged(nameof(Childs));
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Only IsSelected skips repeated values; Childs and IsExpanded notify on every
                // assignment.
                if (_isSelected == value)
                    return;

                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Returns null for a null input. Status is converted by a numeric cast, so the two enums
        /// must keep matching values; TypeItem comes from IsFolder. Childs is not set here and
        /// stays null until assigned, and IsExpanded and IsSelected start false.
        /// </summary>
        public static CloudItemDto Map(FileObject? result, DriveEnum driveType, EnumTranferServerType tranferType)
        {
            if (result == null)
                return null;

            return new CloudItemDto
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
                DateModified = result.LastModified
            };
        }
    }
}
