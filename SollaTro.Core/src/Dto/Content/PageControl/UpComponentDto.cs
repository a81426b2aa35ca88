/*
 * Page control whose IsEnabled follows CurrentPath: setting the path disables it when the path is
 * exactly "/" and enables it for any other value, including null or empty.
 */
namespace SollaTro.Core.Dto.Content.PageControl;

public class UpComponentDto : BasePageControlDto
{
    private string _currentPath;
    public string CurrentPath {
        get =>_currentPath;
        set
        {
            _currentPath = value;
            OnPropertyChanged(nameof(CurrentPath));
            Process(value);
        }
    }

    private void Process(string path)
    {
        if (path == "/")
        {
            IsEnabled = false;
            return;
        }

        IsEnabled = true;
    }
}
