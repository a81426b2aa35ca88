/*
 * Holds one explorer tree item's display state and rebuilds its derived fields whenever its core
 * inputs change. Setting Status runs ProcessStatus, and setting Size runs
 * ProcessSizeHumanReadable. ProcessStatus picks a context menu from DriveType and TranferType,
 * enables entries by status, and sets the status text, icon, icon size, opacity and CanDelete.
 * DriveType, TranferType and TypeItem are read by these methods but do not trigger re-processing
 * themselves. They must therefore hold their final values before Status and Size are assigned, or
 * the Process methods must be called again. Every settable display property except those three
 * raises a change notification for binding.
 */
using System.Collections.ObjectModel;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Helper.Attributes;
using SollaTro.Core.Helper.Unit;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Core.Dto.Content;

public class BaseItemTreeviewDto : BaseContentDto, IBaseItemDto
{
    /// <summary>
    /// Written only through Status, so every write re-runs ProcessStatus.
    /// </summary>
    private StatusItemEnum _status;
    private long _size;
    private string _sizeHumanReadable;
    private string _statusIcon;
    private string _statusDescription;
    private bool _canDelete;
    private bool _showResultSearch;

    [PropertiesMergeCompare]
    public StatusItemEnum Status
    {
        get => _status;
        // There is no equality check, so assigning the same value still raises the notification
        // and rebuilds the whole menu.
        set
        {
            _status = value;
            OnPropertyChanged(nameof(Status));
            // Runs after the notification, so bound views see the new Status before ContextMenu,
            // StatusIcon and the other derived fields are replaced.
            ProcessStatus();
        }
    }

    public bool ShowResultSearch
    {
        get => _showResultSearch;
        set
        {
            _showResultSearch = value;
            OnPropertyChanged(nameof(ShowResultSearch));
        }
    }
    
    /// <summary>
    /// Starts as an empty collection, so the final loop in ProcessStatus and any binding have
    /// something to enumerate for drive types that never replace the menu.
    /// </summary>
    private ObservableCollection<ExplorerItemContextMenuDto> _contextMenu = new ObservableCollection<ExplorerItemContextMenuDto>();
    public ObservableCollection<ExplorerItemContextMenuDto> ContextMenu
    {
        get => _contextMenu;
        set
        {
            // ProcessStatus replaces the whole collection through this setter, so bindings see a
            // new instance announced here rather than item-level collection changes.
            _contextMenu = value;
            OnPropertyChanged(nameof(ContextMenu));
        }
    }

    public long Size
    {
        get => _size;
        set
        {
            _size = value;
            OnPropertyChanged(nameof(Size));
            // TypeItem is read at this point, so setting TypeItem after Size leaves
            // SizeHumanReadable stale until ProcessSizeHumanReadable is called again.
            ProcessSizeHumanReadable();
        }
    }

    public string SizeHumanReadable
    {
        get => _sizeHumanReadable;
        set
        {
            _sizeHumanReadable = value;
            OnPropertyChanged(nameof(SizeHumanReadable));
        }
    }

    /// <summary>
    /// ProcessStatus reads this, but as a plain auto-property a change does not refresh the menu;
    /// reassign Status or call ProcessStatus afterwards.
    /// </summary>
    public EnumTranferServerType TranferType { get; set; } 
    public string ParentId { get; set; }
    /// <summary>
    /// Starts fully opaque; for storage and output drives ProcessStatus lowers it to 0.5 for
    /// UPLOADING and MOVING and resets it to 1 for every other status.
    /// </summary>
    private double _opacity = 1;

    public double Opacity
    {
        get => _opacity;
        set
        {
            _opacity = value;
            OnPropertyChanged(nameof(Opacity));
        }
    }

    /// <summary>
    /// Chooses which branch ProcessStatus takes and how CanDelete is computed; like TranferType, it
    /// must be set before Status to take effect.
    /// </summary>
    public DriveEnum DriveType { get; set; }

    public string StatusIcon
    {
        get => _statusIcon;
        set
        {
            _statusIcon = value;
            OnPropertyChanged(nameof(StatusIcon));
        }
    }

    /// <summary>
    /// Default before any status sets a size; ProcessStatus uses 10 for transfer states and 15 for
    /// sync states, and leaves it unchanged for statuses it does not size.
    /// </summary>
    private double _statusIconSize = 10;

    public double StatusIconSize
    {
        get => _statusIconSize;
        set
        {
            _statusIconSize = value;
            OnPropertyChanged(nameof(StatusIconSize));
        }
    }

    public string StatusDescription
    {
        get => _statusDescription;
        set
        {
            _statusDescription = value;
            OnPropertyChanged(nameof(StatusDescription));
        }
    }

    public bool CanDelete
    {
        get => _canDelete;
        set
        {
            _canDelete = value;
            OnPropertyChanged(nameof(CanDelete));
        }
    }

    public void ProcessSizeHumanReadable()
    {
        // Folders get null, so no size text shows for them; files get the byte count converted by
        // ConvertByteToHumanReadable.
        SizeHumanReadable = TypeItem == TypeItemEnum.FILE ? ConvertByteToHumanReadable.Convert(Size) : null;
    }

    public void ProcessStatus()
    {
        var isVisibility = true;
        double opacity = 1;
        // Empty means no icon; it becomes a null StatusIcon at the end.
        var icon = string.Empty;

        // Both lists hold indices into the ContextMenu built below: the first holds every index
        // shown, the second collects the ones to enable, and any shown index not enabled ends up
        // disabled.
        var shownDefaultContextMenu = new List<int>();
        var enableDefaultContextMenu = new List<int>();

        // Only storage and output drives get a status-driven menu and status visuals; software
        // drives get an empty menu and other drive types keep their current one.
        if (DriveType is DriveEnum.STORAGE or DriveEnum.OUTPUT)
        {
            // AWSS3 items get three-entry menus; any other transfer type falls to the four-entry
            // menu below.
            if (TranferType == EnumTranferServerType.AWSS3)
            {
                if (DriveType == DriveEnum.STORAGE)
                {
                    shownDefaultContextMenu = new List<int>() { 0, 1, 2 };
                    ContextMenu = new ObservableCollection<ExplorerItemContextMenuDto>
                    {
                        new ExplorerItemContextMenuDto
                        {
                            TypeContextMenu = TypeItemContextMenuEnum.DELETE,
                            Icon = "IconDelete"
                        },
                        new ExplorerItemContextMenuDto
                        {
                            TypeContextMenu = TypeItemContextMenuEnum.RENAME,
                            Icon = "IconRename"
                        },
                        new ExplorerItemContextMenuDto
                        {
                            TypeContextMenu = TypeItemContextMenuEnum.PROPERTIES,
                            Icon = "IconProperty"
                        }
                    };
                    // The layout enables only Properties; the NORMAL case below adds 0 and 1,
                    // enabling Delete and Rename as well.
                    enableDefaultContextMenu.AddRange(new List<int> { 2 });
                }
                else if (DriveType == DriveEnum.OUTPUT)
                {
                    // Local-only output items offer Request Download in place of Download.
                    if (Status == StatusItemEnum.Y_DRIVE_LOCAL_ONLY)
                    {
                        shownDefaultContextMenu = new List<int>() { 0, 1, 2 };
                        ContextMenu = new ObservableCollection<ExplorerItemContextMenuDto>
                        {
                            new ExplorerItemContextMenuDto
                            {
                                TypeContextMenu = TypeItemContextMenuEnum.REQUEST_DOWNLOAD,
                                Icon = "IconDownloadBasic",
                            },
                            new ExplorerItemContextMenuDto
                            {
                                TypeContextMenu = TypeItemContextMenuEnum.DELETE,
                                Icon = "IconDelete"
                            },
                            new ExplorerItemContextMenuDto
                            {
                                TypeContextMenu = TypeItemContextMenuEnum.PROPERTIES,
                                Icon = "IconProperty"
                            }
                        };
                        // Request Download and Properties start enabled, and the
                        // Y_DRIVE_LOCAL_ONLY case below adds 1, so all three entries end up
                        // enabled.
                        enableDefaultContextMenu.AddRange(new List<int> { 0, 2 });
                    }
                    else
                    {
                        shownDefaultContextMenu = new List<int>() { 0, 1, 2 };
                        ContextMenu = new ObservableCollection<ExplorerItemContextMenuDto>
                        {
                            new ExplorerItemContextMenuDto
                            {
                                TypeContextMenu = TypeItemContextMenuEnum.DOWNLOAD,
                                Icon = "IconDownload",
                            },
                            new ExplorerItemContextMenuDto
                            {
                                TypeContextMenu = TypeItemContextMenuEnum.DELETE,
                                Icon = "IconDelete"
                            },
                            new ExplorerItemContextMenuDto
                            {
                                TypeContextMenu = TypeItemContextMenuEnum.PROPERTIES,
                                Icon = "IconProperty"
                            }
                        };
                        // Download and Delete stay disabled unless the status switch enables them,
                        // as NORMAL and the completed Y-drive statuses do.
                        enableDefaultContextMenu.AddRange(new List<int> { 2 });
                    }
                }
            }
            else
            {
                shownDefaultContextMenu = new List<int>() { 0, 1, 2, 3 };
                ContextMenu = new ObservableCollection<ExplorerItemContextMenuDto>
                {
                    new ExplorerItemContextMenuDto
                    {
                        TypeContextMenu = TypeItemContextMenuEnum.DOWNLOAD,
                        Icon = "IconDownload"
                    },
                    new ExplorerItemContextMenuDto
                    {
                        TypeContextMenu = TypeItemContextMenuEnum.DELETE,
                        Icon = "IconDelete"
                    },
                    new ExplorerItemContextMenuDto
                    {
                        TypeContextMenu = TypeItemContextMenuEnum.RENAME,
                        Icon = "IconRename"
                    },
                    new ExplorerItemContextMenuDto
                    {
                        TypeContextMenu = TypeItemContextMenuEnum.PROPERTIES,
                        Icon = "IconProperty"
                    }
                };
                // Only Properties is enabled by default. Example: a NORMAL storage item whose type
                // is not GCS adds 0 and 1, enabling Download and Delete and leaving Rename (index
                // 2) disabled; with GCS, NORMAL adds 0, 1 and 2, so all four are enabled.
                enableDefaultContextMenu.AddRange(new List<int> { 3 });
            }

            #region STATUS

            // Each case adds indices to enable and sets the status visuals. A status matching no
            // case, or a case that leaves StatusDescription or StatusIconSize unassigned, keeps
            // that field's previous value; opacity and icon fall back to 1 and none.
            switch (Status)
            {
                // The when guard limits this case to output drives, so a storage item with this
                // status matches no case.
                case StatusItemEnum.Y_DRIVE_LOCAL_ONLY when DriveType == DriveEnum.OUTPUT:
                    StatusDescription = "Not ready to download, need request!";
                    icon = "NotReadyToDownload";
                    StatusIconSize = 15;
                    enableDefaultContextMenu.AddRange(new List<int> { 1 });
                    break;
                case StatusItemEnum.NORMAL:
                    // GCS breaks out early, so it gets no status text and no synced icon; it only
                    // gets Download, Delete and Rename enabled.
                    if (TranferType == EnumTranferServerType.GCS)
                    {
                        enableDefaultContextMenu.AddRange(new List<int> { 0, 1, 2 });
                        break;
                    }
                    else if (DriveType == DriveEnum.STORAGE)
                    {
                        enableDefaultContextMenu.AddRange(new List<int> { 0, 1 });

                        StatusDescription = "Synced with (Z:) drive in machine!";
                    }
                    else if (DriveType == DriveEnum.OUTPUT)
                    {
                        enableDefaultContextMenu.AddRange(new List<int> { 0, 1 });

                        StatusDescription = "Ready to download. Synced with (Y:) drive in machine!";
                    }

                    icon = "Sync.Synced";
                    StatusIconSize = 15;
                    break;
                    
                case StatusItemEnum.UPLOADING:
                    StatusDescription = "Uploading...";
                    opacity = 0.5;
                    icon = "IconArrowUp";
                    StatusIconSize = 10;
                    break;
                case StatusItemEnum.DOWNLOADING:
                    StatusDescription = "Downloading...";
                    icon = "IconArrowDown";
                    StatusIconSize = 10;
                    break;
                case StatusItemEnum.MOVING:
                    opacity = 0.5;
                    break;
                case StatusItemEnum.SYNC_CHILD_SYNCING:
                    StatusDescription = "Have job syncing in folder...";
                    icon = "Sync.Syncing";
                    StatusIconSize = 15;
                    break;
                case StatusItemEnum.SYNC_S3_TO_Z_IN_QUEUE:
                case StatusItemEnum.SYNC_S3_TO_Z_NOT_IN_QUEUE:
                    StatusDescription = "Syncing from cloud to Z drive...";
                    icon = "Sync.Syncing";
                    StatusIconSize = 15;
                    break;
                case StatusItemEnum.SYNC_Z_TO_S3_IN_QUEUE:
                case StatusItemEnum.SYNC_Z_TO_S3_NOT_IN_QUEUE:
                    StatusDescription = "Syncing from Z drive to cloud...";
                    icon = "Sync.Syncing";
                    StatusIconSize = 15;
                    break;
                case StatusItemEnum.SYNC_Y_TO_OUTPUT:
                    StatusDescription = "Syncing from Y drive to Output in app...";
                    icon = "Sync.Syncing";
                    StatusIconSize = 15;
                    break;
                
                // Both completed statuses share this block, and only on output drives; it enables
                // the first two entries.
                case StatusItemEnum.SYNC_Y_TO_LOCAL_COMPLETED when DriveType == DriveEnum.OUTPUT:
                case StatusItemEnum.SYNC_Y_TO_OUTPUT_COMPLETED when DriveType == DriveEnum.OUTPUT:
                    StatusDescription = "Ready to download";
                    icon = "Sync.Synced";
                    StatusIconSize = 15;
                    enableDefaultContextMenu.AddRange(new List<int> { 0, 1 });
                    break;
            }

            #endregion

            // Example: shown {0,1,2} and enabled {2} give disabled {0,1}.
            var disabledDefaultContextMenu = shownDefaultContextMenu.Except(enableDefaultContextMenu).ToList();

            foreach (var item in disabledDefaultContextMenu)
            {
                ContextMenu[item].IsEnabled = false;
            }

            // Duplicate indices in the enabled list only repeat the same assignment.
            foreach (var item in enableDefaultContextMenu)
            {
                ContextMenu[item].IsEnabled = true;
            }
            
            Opacity = opacity;

            if (isVisibility)
            {
                try
                {
                    if (icon != string.Empty)
                    {
                        StatusIcon = icon;
                    }
                    else
                    {
                        StatusIcon = null;
                    }
                }
                catch (Exception ex)
                {
                    StatusIcon = null;
                    // A failure while assigning the icon clears it and logs the exception instead
                    // of letting it propagate.
                    LogException(ex);
                }
            }
            else
            {
                StatusIcon = null;
            }
        }
        else if (DriveType == DriveEnum.SOFTWARE)
        {
            // Software drives get no menu entries; their status visuals, Opacity and StatusIcon
            // keep whatever values they had.
            ContextMenu = new ObservableCollection<ExplorerItemContextMenuDto>();
        }

        // Gives each entry a back-reference to this item so a menu action knows its target; this
        // runs for every drive type, including a menu kept from earlier.
        foreach (var item in ContextMenu)
        {
            item.Item = this;
        }
        
        // Drive types other than storage and output leave CanDelete unchanged.
        switch (DriveType)
        {
            case DriveEnum.STORAGE:
                // Storage items can be deleted only when NORMAL, so any transfer or sync status
                // blocks deletion.
                CanDelete = Status == StatusItemEnum.NORMAL;
                break;
            case DriveEnum.OUTPUT:
                // Output items also allow deletion in the three Y-drive presence states.
                CanDelete = Status == StatusItemEnum.NORMAL || Status == StatusItemEnum.Y_DRIVE_LOCAL_ONLY || Status == StatusItemEnum.Y_DRIVE_S3_ONLY || Status == StatusItemEnum.Y_DRIVE_BOTH;
                break;
        }
        
    }
}
