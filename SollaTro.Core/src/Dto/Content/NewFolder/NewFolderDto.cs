/*
 * Holds the name typed for a new folder and checks it through the column indexer. An empty name,
 * invalid characters, or a name longer than 248 characters on Agent transfers (54 otherwise) each
 * yields a localized message, which is also stored in ErrorCollection under the column name. A
 * null name yields no message.
 */
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Core.Dto.Content.NewFolder;

public class NewFolderDto : BaseDto
{
    private readonly EnumTranferServerType _tranferType;
    
    public NewFolderDto(EnumTranferServerType tranferType)
    {
        // The transfer type is fixed here and chooses the length limit the indexer applies.
        _tranferType = tranferType;
        ListObj = new List<string>{"FolderName"};
    }

    private string _folderName;

    public string FolderName
    {
        get => _folderName;
        set
        {
            _folderName = value;
            OnPropertyChanged(nameof(FolderName));
        }
    }
    
    private bool _folderNameFocus = true;

    public bool FolderNameFocus
    {
        get => _folderNameFocus;
        set
        {
            _folderNameFocus = value;
            OnPropertyChanged(nameof(FolderNameFocus));
        }
    }

    public override string this[string columnName]
    {
        get
        {
            var result = string.Empty;
            // Only "FolderName" is checked, and any other column gets an empty result. The checks
            // stop at the first failure. For example, a valid 60-character name passes on Agent
            // transfers but fails the limit of 54 otherwise.
            if (columnName == "FolderName" && FolderName is not null)
            {
                if (FolderName == "")
                {
                    result = Localization.Get("PleaseEnterFolderName");
                }
                else if (!IsValidFileName(FolderName))
                {
                    result = Localization.Get("FolderNameInvalidCharacters");
                }
                else if (FolderName.Length > (_tranferType == EnumTranferServerType.Agent ? 248 : 54))
                {
                    result = Localization.Get("FolderNameTooLong");
                }
            }

            // Every column that is queried gets an entry, so a passing value overwrites an earlier
            // message with an empty string.
            if (ErrorCollection.ContainsKey(columnName))
                ErrorCollection[columnName] = result;
            else if (result != null) ErrorCollection.Add(columnName, result);
            return result;
        }
    }
}
