/*
 * Checks a renamed item's name the same way the new-folder form does, through the column indexer,
 * but with limits of 256 characters on Agent transfers and 50 otherwise. It reuses the folder
 * message keys for all three failures and records each result in ErrorCollection.
 */
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Core.Dto.Content.RenameItem;

public class RenameItemDto : BaseDto
{
    private readonly EnumTranferServerType _tranferType;

    public RenameItemDto(EnumTranferServerType tranferType)
    {
        _tranferType = tranferType;
        ListObj = new List<string> {"ItemName"};
    }

    public string Id { get; set; }
    private string _itemName;

    public string ItemName
    {
        get => _itemName;
        set
        {
            _itemName = value;
            OnPropertyChanged(nameof(ItemName));
        }
    }

    private bool _itemNameFocus = true;

    public bool ItemNameFocus
    {
        get => _itemNameFocus;
        set
        {
            _itemNameFocus = value;
            OnPropertyChanged(nameof(ItemNameFocus));
        }
    }

    public DriveEnum DriveEnum;

    public override string this[string columnName]
    {
        get
        {
            var result = string.Empty;
            // All three localized messages are looked up on every indexer call, even when the name
            // is valid; indexes 0, 1 and 2 stand for empty, invalid characters and too long.
            var listError = new List<string>
            {
                Localization.Get("PleaseEnterFolderName"), Localization.Get("FolderNameInvalidCharacters"),
                Localization.Get("FolderNameTooLong")
            };
            if (columnName == "ItemName" && ItemName is not null)
            {
                if (ItemName == "")
                {
                    result = listError[0];
                }
                else if (!IsValidFileName(ItemName))
                {
                    result = listError[1];
                }
                else if (ItemName.Length > (_tranferType == EnumTranferServerType.Agent ? 256 : 50))
                {
                    result = listError[2];
                }
            }

            if (ErrorCollection.ContainsKey(columnName))
                ErrorCollection[columnName] = result;
            else if (result != null) ErrorCollection.Add(columnName, result);
            return result;
        }
    }
}
