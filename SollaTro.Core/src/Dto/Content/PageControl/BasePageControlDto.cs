/*
 * Observable base for page controls that holds a description, an enabled flag and a list of saved
 * path/drive pairs; each setter stores the value and raises its change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Enums.Explorer;

namespace SollaTro.Core.Dto.Content.PageControl;

public class BasePageControlDto : ObservableObject
{
    private List<ObjSave> _listObject = new List<ObjSave>();
    private string _desciption;
    private bool _isEnabled;
    
    public string Desciption
    {
        get => _desciption;
        set
        {
            _desciption = value;
            OnPropertyChanged(nameof(Desciption));
        }
    }

    /// <summary>
    /// Only assigning a new list raises a notification; adding items to the current List&lt;T&gt;
    /// or removing them does not.
    /// </summary>
    public List<ObjSave> ListObject
    {
        get => _listObject;
        set
        {
            _listObject = value;
            OnPropertyChanged(nameof(ListObject));
        }
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            _isEnabled = value;
            OnPropertyChanged(nameof(IsEnabled));
        }
    }
}

public class ObjSave
{
    public string Path { get; set; }

    public DriveEnum TypeDrive { get; set; }
}
