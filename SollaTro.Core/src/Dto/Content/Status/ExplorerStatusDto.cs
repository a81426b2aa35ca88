/*
 * Turns explorer counts and the current selection into localized status strings. Setting
 * TotalItems, TotalFiles, TotalFolders or TotalFilesSize stores the raw number and recomputes the
 * matching HumanReadable string, which then raises its own change notification. Setting
 * SelectedItems recomputes the selection labels and CanTransfer. TotalFiles must be set before
 * TotalFilesSize, because the size label is built from the file count that is current at that
 * moment.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Helper.Unit;

namespace SollaTro.Core.Dto.Content.Status;

public class ExplorerStatusDto : ObservableObject
{
    public List<IBaseItemDto> _selectedItems;
    private int _totalItems;
    public string _totalItemsHumanReadable;
    private int _totalFiles;
    public string _totalFilesHumanReadable;
    private int _totalFolders;
    public string _totalFoldersHumanReadable;
    public string _totalSelectedHumanReadable;
    public string _totalSelectedSizeHumanReadable;
    private long _totalFilesSize;
    public string _totalFilesSizeHumanReadable;
    public bool _canTransfer;

    /// <summary>
    /// Assigning a new list recomputes the labels; changes made to the list in place are not picked
    /// up until it is assigned again.
    /// </summary>
    public List<IBaseItemDto> SelectedItems
    {
        get => _selectedItems;
        set
        {
            _selectedItems = value;
            ProcessSelectedItems();
        }
    }

    /// <summary>
    /// The count itself raises no notification; the view sees the change only through
    /// TotalItemsHumanReadable.
    /// </summary>
    public int TotalItems
    {
        get => _totalItems;
        set
        {
            _totalItems = value;
            ProcessTotalItemsExplorer(value);
        }
    }

    public int TotalFiles
    {   
        get => _totalFiles;
        set
        {
            _totalFiles = value;
            ProcessTotalFilesExplorer(value);
        }
    }

    public long TotalFilesSize
    {   
        get => _totalFilesSize;
        set
        {
            _totalFilesSize = value;
            ProcessTotalFilesSizeExplorer(value);
        }
    }

    public int TotalFolders
    {   
        get => _totalFolders;
        set
        {
            _totalFolders = value;
            ProcessTotalFoldersExplorer(value);
        }
    }

    public bool CanTransfer
    {
        get => _canTransfer;
        set
        {
            _canTransfer = value;
            OnPropertyChanged(nameof(CanTransfer));
        }
    }

    public string TotalItemsHumanReadable
    {
        get => _totalItemsHumanReadable;
        set
        {
            _totalItemsHumanReadable = value;
            OnPropertyChanged(nameof(TotalItemsHumanReadable));
        }
    }

    public string TotalFilesHumanReadable
    {
        get => _totalFilesHumanReadable;
        set
        {
            _totalFilesHumanReadable = value;
            OnPropertyChanged(nameof(TotalFilesHumanReadable));
        }
    }
    
    public string TotalFilesSizeHumanReadable
    {
        get => _totalFilesSizeHumanReadable;
        set
        {
            _totalFilesSizeHumanReadable = value;
            OnPropertyChanged(nameof(TotalFilesSizeHumanReadable));
        }
    }

    public string TotalFoldersHumanReadable
    {
        get => _totalFoldersHumanReadable;
        set
        {
            _totalFoldersHumanReadable = value;
            OnPropertyChanged(nameof(TotalFoldersHumanReadable));
        }
    }

    public string TotalSelectedHumanReadable
    {
        get => _totalSelectedHumanReadable;
        set
        {
            _totalSelectedHumanReadable = value;
            OnPropertyChanged(nameof(TotalSelectedHumanReadable));   
        }
    }

    public string TotalSelectedSizeHumanReadable
    {
        get => _totalSelectedSizeHumanReadable;
        set
        {
            _totalSelectedSizeHumanReadable = value;
            OnPropertyChanged(nameof(TotalSelectedSizeHumanReadable));
        }
    }

    /// <summary>
    /// A null or empty selection leaves both labels empty and CanTransfer false. Otherwise the
    /// count picks the plural key when it is above 1, and the summed Size is shown in parentheses
    /// only when it is above zero. For example, three items totalling 0 bytes give the plural label
    /// with 3 and no size text.
    /// </summary>
    private void ProcessSelectedItems()
    {
        var labelTotalSelected = string.Empty;
        var labelTotalSelectedSize = string.Empty;

        if (SelectedItems is not null)
        {
            var countItems = SelectedItems.Count();

            if (countItems > 0)
            {
                labelTotalSelected = string.Format(
                    Localization.Get(countItems > 1 ? "ItemsSelectedLabel" : "ItemSelectedLabel"), countItems);

                var sizeItems = SelectedItems.Sum(x => x.Size);

                if (sizeItems > 0)
                {
                    labelTotalSelectedSize = ConvertByteToHumanReadable.Convert(sizeItems);
                }
            }
        }

        TotalSelectedHumanReadable = labelTotalSelected;
        TotalSelectedSizeHumanReadable = string.IsNullOrEmpty(labelTotalSelectedSize) ? string.Empty : $"({labelTotalSelectedSize})";
        CanTransfer = this._selectedItems != null
                      && this._selectedItems.Count > 0;
    }

    /// <summary>
    /// Counts of 0 and 1 both use the singular key; only values above 1 use the plural key.
    /// </summary>
    private void ProcessTotalItemsExplorer(int totalItemsExplorer)
    {
        TotalItemsHumanReadable =
            string.Format(Localization.Get(totalItemsExplorer > 1 ? "ItemsLabel" : "ItemLabel"), totalItemsExplorer);
    }

    private void ProcessTotalFilesExplorer(int totalFilesExplorer)
    {
        TotalFilesHumanReadable =
            string.Format(Localization.Get(totalFilesExplorer > 1 ? "FilesLabel" : "FileLabel"), totalFilesExplorer);
    }

    /// <summary>
    /// The label depends on TotalFiles rather than on the size, so while TotalFiles is still 0 any
    /// size shows as empty. Otherwise the stored TotalFilesSize is formatted and wrapped in
    /// parentheses.
    /// </summary>
    private void ProcessTotalFilesSizeExplorer(long totalFilesSizeExplorer)
    {
        TotalFilesSizeHumanReadable = TotalFiles == 0
            ? string.Empty
            : $"({ConvertByteToHumanReadable.Convert(TotalFilesSize)})";
    }

    /// <summary>
    /// Same singular/plural rule as for the item and file counts.
    /// </summary>
    private void ProcessTotalFoldersExplorer(int totalFoldersExplorer)
    {
        TotalFoldersHumanReadable =
            string.Format(Localization.Get(totalFoldersExplorer > 1 ? "FoldersLabel" : "FolderLabel"),
                totalFoldersExplorer);
    }
}
