/*
 * A bindable explorer-item model whose setters raise change notifications through the base class's
 * OnPropertyChanged, so a view can follow each field. Setting Size rebuilds SizeHumanReadable, and
 * setting Status runs ProcessStatus. ProcessStatus rebuilds the context menu, turns its entries on
 * or off, and sets the status description, icon, icon size, opacity and CanDelete. DriveType,
 * TranferType and TypeItem are read during these recomputations but never trigger them. They must
 * therefore be set before Status or Size, or the derived values will reflect their old settings.
 */
using SollaTro.Core.Enums.Explorer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace SollaTro.Core.Dto.Content
{
    public class BaseItemDto : BaseContentDto, IBaseItemDto
    {
        /// <summary>
        /// Backing fields for the notifying properties; the defaults give full opacity, an icon
        /// size of 10 and an empty menu until ProcessStatus first runs.
        /// </summary>
        private StatusItemEnum _status;
        private ObservableCollection<ExplorerItemContextMenuDto> _contextMenu = new ObservableCollection<ExplorerItemContextMenuDto>();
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
        /// <summary>
        /// A plain auto-property with no notification and no recomputation, so changing it after
        /// Status leaves the menu built for the previous transfer type.
        /// </summary>
        public SollaTro.Core.Sync.Enum.EnumTranferServerType TranferType { get; set; }
        public string ParentId { get; set; }
        /// <summary>
        /// Picks which of ProcessStatus's menu layouts and delete rules apply; like TranferType, it
        /// must be set before Status.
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
        /// Among the members in this file, only Status carries this attribute.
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
                OnPropertyChanged(nameof(Status));
                // The Status notification is raised first, then every value derived from the new
                // status is rebuilt, each raising its own notification.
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
                // Keeps SizeHumanReadable in step with every size assignment.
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

        /// <summary>
        /// Produces display text only for files; any other item type gets null, so a folder shows
        /// no size even when Size is nonzero.
        /// </summary>
        public void ProcessSizeHumanReadable()
        {
            string result = string.Empty;
            // TypeItem comes from the base class and is read at call time, so it must already be
            // set when Size is assigned.
            if (this.TypeItem == TypeItemEnum.FILE)
                result = Helper.Unit.ConvertByteToHumanReadable.Convert(this.Size);
            else
                result = null;
            this.SizeHumanReadable = result;
        }

        /// <summary>
        /// Works in two passes. The first switch builds a fresh menu for the drive and transfer
        /// type and collects the positions to enable. The second switch decides CanDelete. oldIndex
        /// lists every position of the new menu, and newIndex gathers the positions to enable.
        /// Example: an AWSS3 STORAGE item with status NORMAL gets {0,3} from the menu step plus
        /// {1,2} from the status step, so OPEN, DELETE, RENAME and PROPERTIES are all enabled. With
        /// UPLOADING it keeps only {0,3}, so DELETE and RENAME are disabled.
        /// </summary>
        public void ProcessStatus()
        {
            List<int> oldIndex = new();
            List<int> newIndex = new();
            bool hasStatusIcon = true;
            // Starts at full opacity; only UPLOADING and MOVING lower it to 0.5.
            double opacity = 1.0;
            // An empty string here means no icon and becomes null in StatusIcon.
            string statusIcon = string.Empty;

            // Only STORAGE, OUTPUT and SOFTWARE are handled; any other drive type leaves the menu,
            // icon and description as they were.
            switch (DriveType)
            {
                case DriveEnum.STORAGE:
                case DriveEnum.OUTPUT:
                    //Context Menu
                    if (TranferType == SollaTro.Core.Sync.Enum.EnumTranferServerType.AWSS3)
                    {
                        if (this.DriveType == DriveEnum.STORAGE)
                        {
                            // The positions here and in newIndex must match the order of the
                            // entries built on the next line: OPEN 0, DELETE 1, RENAME 2,
                            // PROPERTIES 3.
                            oldIndex = new List<int>() { 0, 1, 2, 3 };
                            ContextMenu = new ObservableCollection<ExplorerItemContextMenuDto>() { new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.OPEN, Icon = "IconOpen" },
                                                                                                    new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.DELETE, Icon = "IconDelete" },
                                                                                                    new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.RENAME, Icon = "IconRename" },
                                                                                                    new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.PROPERTIES, Icon = "IconProperty" }};
                            newIndex.AddRange(new List<int>() { 0, 3 });
                        }
                        else if (this.DriveType == DriveEnum.OUTPUT)
                        {
                            // A local-only output item offers REQUEST_DOWNLOAD at position 1,
                            // which is enabled at once; the status step then adds DELETE at 2, so
                            // all four entries end up enabled.
                            if (this.Status == StatusItemEnum.Y_DRIVE_LOCAL_ONLY)
                            {
                                oldIndex = new List<int>() { 0, 1, 2, 3 };
                                ContextMenu = new ObservableCollection<ExplorerItemContextMenuDto>() { new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.OPEN, Icon = "IconOpen" },
                                                                                                        new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.REQUEST_DOWNLOAD, Icon = "IconDownloadBasic" },
                                                                                                        new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.DELETE, Icon = "IconDelete" },
                                                                                                        new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.PROPERTIES, Icon = "IconProperty" }};
                                newIndex.AddRange(new List<int>() { 0, 1, 3 });
                            }
                            else
                            {
                                // Here position 1 is DOWNLOAD, which stays disabled unless a
                                // NORMAL or waiting status adds positions 1 and 2 further down.
                                oldIndex = new List<int>() { 0, 1, 2, 3 };
                                ContextMenu = new ObservableCollection<ExplorerItemContextMenuDto>() { new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.OPEN, Icon = "IconOpen" },
                                                                                                        new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.DOWNLOAD, Icon = "IconDownload" },
                                                                                                        new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.DELETE, Icon = "IconDelete" },
                                                                                                        new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.PROPERTIES, Icon = "IconProperty" }};
                                newIndex.AddRange(new List<int>() { 0, 3 });
                            }
                        }
                    }
                    else
                    {
                        // Every transfer type other than AWSS3, LOCAL included, gets a five-entry
                        // menu, so positions shift: DOWNLOAD 1, DELETE 2, RENAME 3, PROPERTIES 4.
                        // The status cases below add the same numbers to both layouts, so a given
                        // number can name different actions depending on the menu built here.
                        oldIndex = new List<int>() { 0, 1, 2, 3, 4 };
                        ContextMenu = new ObservableCollection<ExplorerItemContextMenuDto>() { new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.OPEN, Icon = "IconOpen" },
                                                                                                new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.DOWNLOAD, Icon = "IconDownload" },
                                                                                                new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.DELETE, Icon = "IconDelete" },
                                                                                                new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.RENAME, Icon = "IconRename" },
                                                                                                new ExplorerItemContextMenuDto() { TypeContextMenu = TypeItemContextMenuEnum.PROPERTIES, Icon = "IconProperty" }};
                        newIndex.AddRange(new List<int>() { 0, 4 });
                    }

                    //Status Description
                    switch (this.Status)
                    {
                        case StatusItemEnum.Y_DRIVE_LOCAL_ONLY:
                            // On a STORAGE item this status enables nothing more and changes no
                            // description.
                            if (DriveType == DriveEnum.OUTPUT)
                            {
                                StatusDescription = "Not ready to download, need request!";
                                statusIcon = "NotReadyToDownload";
                                StatusIconSize = 15;
                                newIndex.AddRange(new List<int>() { 2 });
                            }
                            break;
                        case StatusItemEnum.NORMAL:
                            // With the five-entry LOCAL menu this enables DOWNLOAD, DELETE and
                            // RENAME; together with 0 and 4, all five entries are enabled. No icon
                            // is set, so StatusIcon becomes null.
                            if (this.TranferType == SollaTro.Core.Sync.Enum.EnumTranferServerType.LOCAL)
                            {
                                newIndex.AddRange(new List<int>() { 1, 2, 3 });
                            }
                            else
                            {
                                // For AWSS3 STORAGE, positions 1 and 2 are DELETE and RENAME. For
                                // AWSS3 OUTPUT they are DOWNLOAD and DELETE. For a non-AWSS3,
                                // non-LOCAL type, RENAME at 3 stays disabled. Any other drive type
                                // is not reachable here.
                                if (DriveType == DriveEnum.STORAGE)
                                {
                                    newIndex.AddRange(new List<int>() { 1, 2 });
                                    StatusDescription = "Synced with (Z:) drive in machine!";
                                }
                                else if (DriveType == DriveEnum.OUTPUT)
                                {
                                    newIndex.AddRange(new List<int>() { 1, 2 });
                                    StatusDescription = "Ready to download. Synced with (Y:) drive in machine!";
                                }
                                statusIcon = "Sync.Synced";
                                StatusIconSize = 15;
                            }
                            break;
                        // Uploading dims the item and adds no positions, so only the entries
                        // enabled by the menu step stay on.
                        case StatusItemEnum.UPLOADING:
                            StatusDescription = "Uploading...";
                            opacity = 0.5;
                            statusIcon = "IconArrowUp";
                            StatusIconSize = 10;
                            break;
                        case StatusItemEnum.DOWNLOADING:
                            StatusDescription = "Downloading...";
                            statusIcon = "IconArrowDown";
                            StatusIconSize = 10;
                            break;
                        case StatusItemEnum.MOVING:
                            opacity = 0.5;
                            break;
                        case StatusItemEnum.SYNC_CHILD_SYNCING:
                            StatusDescription = "Have job syncing in folder...";
                            statusIcon = "Sync.Syncing";
                            StatusIconSize = 15;
                            break;
                        // Items queued and not queued for this direction are shown the same way.
                        case StatusItemEnum.SYNC_S3_TO_Z_IN_QUEUE:
                        case StatusItemEnum.SYNC_S3_TO_Z_NOT_IN_QUEUE:
                            StatusDescription = "Syncing from cloud to Z drive...";
                            statusIcon = "Sync.Syncing";
                            StatusIconSize = 15;
                            break;
                        case StatusItemEnum.SYNC_Z_TO_S3_IN_QUEUE:
                        case StatusItemEnum.SYNC_Z_TO_S3_NOT_IN_QUEUE:
                            StatusDescription = "Syncing from Z drive to cloud...";
                            statusIcon = "Sync.Syncing";
                            StatusIconSize = 15;
                            break;
                        case StatusItemEnum.SYNC_Y_TO_OUTPUT:
                            StatusDescription = "Syncing from Y drive to Output in app...";
                            statusIcon = "Sync.Syncing";
                            StatusIconSize = 15;
                            break;
                        // These statuses take only the shared steps below: no extra entries
                        // enabled, full opacity and no icon, while the previous description stays.
                        case StatusItemEnum.MOVING_TO:
                            break;
                        case StatusItemEnum.COPYING:
                            break;
                        case StatusItemEnum.PASTING:
                            break;
                        case StatusItemEnum.DELETING:
                            break;
                        case StatusItemEnum.RENAMING:
                            break;
                        case StatusItemEnum.Y_DRIVE_S3_ONLY:
                            break;
                        case StatusItemEnum.Z_DRIVE_ONLY:
                            break;
                        case StatusItemEnum.CAN_NOT_DELETE_RENAME:
                            break;
                        default:
                            // Relies on the numeric order of the enum: every value from
                            // WAITING_SYNC to WAITING_RESYNC inclusive that is not listed above
                            // lands here. Only OUTPUT items react, by enabling positions 1 and 2.
                            if (this.Status >= StatusItemEnum.WAITING_SYNC && this.Status <= StatusItemEnum.WAITING_RESYNC)
                            {
                                if (DriveType == DriveEnum.OUTPUT)
                                {
                                    StatusDescription = "Ready to download";
                                    statusIcon = "Sync.Synced";
                                    StatusIconSize = 15;
                                    newIndex.AddRange(new List<int>() { 1, 2 });
                                }
                            }
                            break;
                    }

                    // Disables first and then enables, so a position in both lists ends enabled.
                    // Except also drops duplicates. Each index must be below ContextMenu.Count,
                    // which holds for the layouts built above.
                    foreach (var item in oldIndex.Except(newIndex).ToList())
                        ContextMenu[item].IsEnabled = false;

                    foreach (var item in newIndex)
                        ContextMenu[item].IsEnabled = true;

                    // Assigned on every OUTPUT or STORAGE pass, so an item leaving UPLOADING or
                    // MOVING returns to full opacity.
                    Opacity = opacity;

                    if (hasStatusIcon == true)
                    {
                        // Assigning StatusIcon raises a change notification; if that throws, the
                        // exception is passed to LogException and the icon falls back to null.
                        try
                        {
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
                // Software items get an empty menu, and their description, icon and opacity are
                // left untouched.
                case DriveEnum.SOFTWARE:
                    ContextMenu = new();
                    break;
            }

            // Runs for every drive type regardless of the first switch. STORAGE items are
            // deletable only when NORMAL; OUTPUT items are deletable in the four listed statuses.
            // Other drive types, SOFTWARE included, keep their previous CanDelete.
            switch (DriveType)
            {
                case DriveEnum.STORAGE:
                    CanDelete = this.Status == StatusItemEnum.NORMAL;
                    break;
                case DriveEnum.OUTPUT:
                    CanDelete = this.Status == StatusItemEnum.NORMAL || this.Status == StatusItemEnum.Y_DRIVE_LOCAL_ONLY || this.Status == StatusItemEnum.Y_DRIVE_S3_ONLY || this.Status == StatusItemEnum.Y_DRIVE_BOTH;
                    break;
            }
        }
    }
}
