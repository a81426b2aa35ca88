/*
 * Holds the display state of one image explorer item for data binding. Properties with a backing
 * field raise a change notification when set, while TranferType, ParentId and DriveType are plain
 * auto-properties that raise none. Setting Status runs ProcessStatus, which toggles the two menu
 * entries in place and recomputes opacity, icon, description and CanDelete. Setting Size runs
 * ProcessSizeHumanReadable. Because ProcessStatus reads DriveType, DriveType has to hold its final
 * value before Status is assigned.
 */
using SollaTro.Core.Enums.Explorer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace SollaTro.Core.Dto.Content
{
    /// <summary>
    /// Image explorer item. It has a fixed two-entry menu (0 = delete, 1 = rename) that is created
    /// once and only toggled, never rebuilt.
    /// </summary>
    public class BaseItemImageExplorerDto : BaseContentDto, IBaseItemDto
    {
        private StatusItemEnum _status;
        /// <summary>
        /// ProcessStatus addresses these entries only by position, so if the setter installs a
        /// different list, the toggles land on whatever sits at indexes 0 and 1 of that list.
        /// </summary>
        private ObservableCollection<ExplorerItemContextMenuDto> _contextMenu = new ObservableCollection<ExplorerItemContextMenuDto>()
        { new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.DELETE, Icon = "IconDelete" },
          new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.RENAME, Icon = "IconRename" }
        };
        private long _size;
        private string _sizeHumanReadable;
        private double _opacity = 1;
        private string _statusIcon;
        private double _statusIconSize = 10;
        private string _statusDescription;
        private bool _canDelete;
        private bool _showResultSearch;

        public bool ShowResultSearch
        {
            get
            {
                return _showResultSearch;
            }
            set
            {
                _showResultSearch = value;
                OnPropertyChanged(nameof(ShowResultSearch));
            }
        }
        public SollaTro.Core.Sync.Enum.EnumTranferServerType TranferType { get; set; }
        public string ParentId { get; set; }
        /// <summary>
        /// Changing DriveType alone does not rerun ProcessStatus, so the derived values stay as
        /// they were computed for the drive kind in effect when Status was last set.
        /// </summary>
        public DriveEnum DriveType { get; set; }
        public bool CanDelete
        {
            get
            {
                return _canDelete;
            }
            set
            {
                _canDelete = value;
                OnPropertyChanged(nameof(CanDelete));
            }
        }

        /// <summary>
        /// Setting this runs ProcessStatus with the current DriveType, so assign DriveType first.
        /// </summary>
        [Helper.Attributes.PropertiesMergeCompare]
        public StatusItemEnum Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                // The notification fires before ProcessStatus runs, so a handler listening for
                // Status still reads the previous menu state, icon, opacity and CanDelete.
                OnPropertyChanged(nameof(Status));
                ProcessStatus();
            }
        }

        public ObservableCollection<ExplorerItemContextMenuDto> ContextMenu
        {
            get
            {
                return _contextMenu;
            }
            set
            {
                _contextMenu = value;
                OnPropertyChanged(nameof(ContextMenu));
            }
        }

        public long Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
                OnPropertyChanged(nameof(Size));
                // The text depends on TypeItem as well as Size, so changing only TypeItem leaves
                // SizeHumanReadable stale until Size is assigned again.
                ProcessSizeHumanReadable();
            }
        }
        public string SizeHumanReadable
        {
            get
            {
                return _sizeHumanReadable;
            }
            set
            {
                _sizeHumanReadable = value;
                OnPropertyChanged(nameof(SizeHumanReadable));
            }
        }
        public double Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                OnPropertyChanged(nameof(Opacity));
            }
        }
        public string StatusIcon
        {
            get
            {
                return _statusIcon;
            }
            set
            {
                _statusIcon = value;
                OnPropertyChanged(nameof(StatusIcon));
            }
        }
        public double StatusIconSize
        {
            get
            {
                return _statusIconSize;
            }
            set
            {
                _statusIconSize = value;
                OnPropertyChanged(nameof(StatusIconSize));
            }
        }
        public string StatusDescription
        {
            get
            {
                return _statusDescription;
            }
            set
            {
                _statusDescription = value;
                OnPropertyChanged(nameof(StatusDescription));
            }
        }

        public void ProcessSizeHumanReadable()
        {
            // Both branches below overwrite this initial value. A FILE gets the converter's text
            // for Size, and any other item kind gets null, which shows as an empty size.
            string result = string.Empty;
            if (this.TypeItem == TypeItemEnum.FILE)
                result = Helper.Unit.ConvertByteToHumanReadable.Convert(this.Size);
            else
                result = null;
            this.SizeHumanReadable = result;
        }

        /// <summary>
        /// Only STORAGE items are processed. Both menu entries are enabled by default, and COPYING
        /// and CAN_NOT_DELETE_RENAME clear newIndex so both are disabled.
        /// </summary>
        public void ProcessStatus()
        {
            List<int> oldIndex = new();
            List<int> newIndex = new();
            bool hasStatusIcon = true;
            double opacity = 1.0;
            string statusIcon = string.Empty;

            switch (DriveType)
            {
                case DriveEnum.STORAGE:
                    //Context Menu
                    oldIndex = new List<int>() { 0, 1 };
                    // For NORMAL, oldIndex {0,1} minus newIndex {0,1} is empty, so the first loop
                    // disables nothing and the second enables both entries.
                    newIndex.AddRange(new List<int>() { 0, 1 });

                    // Any status not listed here keeps both entries enabled with full opacity and
                    // no icon. It also keeps whatever StatusDescription and StatusIconSize it had,
                    // since only COPYING sets those two.
                    switch (this.Status)
                    {
                        case StatusItemEnum.COPYING:
                            // Replacing the list with an empty one makes the Except below yield
                            // {0,1}, so both entries are disabled and the enabling loop has
                            // nothing to do.
                            newIndex = new List<int>();
                            StatusDescription = "Copying...";
                            statusIcon = "IconCopy";
                            StatusIconSize = 16;
                            // The local opacity starts at 1.0 on every call, so once the status
                            // leaves COPYING the item returns to full opacity. The Copying... text
                            // and the size of 16 do not reset in the same way.
                            opacity = 0.5;
                            break;
                        case StatusItemEnum.CAN_NOT_DELETE_RENAME:
                            // The entries are disabled without dimming the item or showing an
                            // icon. CanDelete also ends up false, because this status is not
                            // NORMAL.
                            newIndex = new List<int>();
                            break;
                        case StatusItemEnum.NORMAL:
                            break;
                    }

                    // Errors are swallowed because ContextMenu has a public setter. A replacement
                    // list shorter than two entries would otherwise throw on a missing index.
                    foreach (var item in oldIndex.Except(newIndex).ToList())
                    {
                        try
                        {
                            // The indexes passed here are those in oldIndex but not in newIndex.
                            // Under COPYING these are 0 and 1, and under NORMAL there are none.
                            ContextMenu[item].IsEnabled = false;
                        }
                        catch (Exception)
                        { }
                    }

                    foreach (var item in newIndex)
                    {
                        try
                        {
                            // Enabling runs after disabling, so an index that appears in both
                            // lists ends up enabled.
                            ContextMenu[item].IsEnabled = true;
                        }
                        catch (Exception)
                        { }
                    }
                    // Opacity is written for every STORAGE status, so a status this method does
                    // not list still resets it to 1.0.
                    Opacity = opacity;

                    if (hasStatusIcon == true)
                    {
                        try
                        {
                            // No status handled here except COPYING sets an icon name, so every
                            // other STORAGE status clears StatusIcon to null.
                            if (statusIcon != string.Empty)
                                StatusIcon = statusIcon;
                            else
                                StatusIcon = null;
                        }
                        catch (System.Exception ex)
                        {
                            StatusIcon = null;
                            LogException(ex);
                        }
                    }
                    else
                        StatusIcon = null;
                    break;
                // For SOFTWARE, and for any drive kind without a case here, the menu, opacity,
                // icon and description are left untouched, and only CanDelete below is recomputed.
                case DriveEnum.SOFTWARE:
                    break;
            }

            // This applies to every drive kind, including SOFTWARE. Only NORMAL items can be
            // deleted.
            CanDelete = this.Status == StatusItemEnum.NORMAL;
        }
    }
}
