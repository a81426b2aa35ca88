/*
 * Gives bindable DTOs a shared base. It implements IDataErrorInfo with a per-property indexer that
 * reports no error by default and an ErrorCollection that overriding indexers can fill. It also
 * offers regex checks for emails, passwords, usernames and phones, plus a file-name check. Every
 * check treats null as valid, so a property is only rejected once it holds a value.
 * RefreshValidation walks the public properties, queries the indexer for each and calls
 * OnPropertyChanged so bound views re-read the results.
 */
using SollaTro.Core.Dto.Content;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SollaTro.Core.Dto;

public class BaseDto : Base, IBaseDto, IDataErrorInfo
{
    public CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();
    private Dictionary<string, string> _errorCollection = new Dictionary<string, string>();

    public Dictionary<string, string> ErrorCollection
    {
        get { return _errorCollection; }
        // Only replacing the whole dictionary calls OnPropertyChanged; adding or changing entries
        // in place does not.
        set { _errorCollection = value; OnPropertyChanged("ErrorCollection"); }
    }

    public virtual string this[string columnName]
    {
        get
        {
            // An empty string means no error under the IDataErrorInfo contract; subclasses
            // override this to report real messages.
            return string.Empty;
        }
    }

    public List<string> ListObj { get; set; }
    public string Error { get { return null; } }
    
    protected bool IsValidEmail(string? email)
    {
        if (email == null)
        {
            return true;
        }
        var pattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
        // Input is trimmed and matched case-insensitively; an empty or whitespace-only string
        // fails, since the pattern needs characters on both sides of the at sign.
        return Regex.IsMatch(email.Trim(), pattern, RegexOptions.IgnoreCase);
    }

    protected bool IsValidPassword(string? password)
    {
        if (password == null)
        {
            return true;
        }
        // The password is not trimmed, so a space fails; length must be 6 to 50, e.g. "abc12"
        // fails.
        var pattern = @"^[a-zA-Z0-9!@#$%^&*]{6,50}$";
        return Regex.IsMatch(password, pattern, RegexOptions.IgnoreCase);
    }



    protected bool IsValidUsername(string? username)
    {
        if (username == null)
        {
            return true;
        }
        var pattern = @"^[a-zA-Z0-9]{3,20}$";
        return Regex.IsMatch(username, pattern, RegexOptions.IgnoreCase);
    }

    protected bool IsValidPhone(string? phone)
    {
        if (phone == null)
        {
            return true;
        }
        // Allows one optional leading plus and then 6 to 20 digits, so "+12 3456" fails on the
        // space.
        var pattern = @"^\+?[0-9]{6,20}$";
        return Regex.IsMatch(phone.Trim(), pattern, RegexOptions.IgnoreCase);
    }

    protected bool IsValidFileName(string? fileName)
    {
        if (fileName == null)
        {
            return true;
        }
        // The invalid set comes from the running platform; an empty name passes.
        var invalidFileChars = Path.GetInvalidFileNameChars();
        foreach (var fileChar in invalidFileChars)
        {
            if (fileName.Contains(fileChar.ToString()))
            {
                return false;
            }
        }
        return true;
    }

    public void RefreshValidation()
    {
        PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (var propertyInfo in properties)
        {
            //indexer check
            if (propertyInfo.GetIndexParameters().Length == 0)
            {
                // The result is discarded; the call matters for overrides that refill
                // ErrorCollection as they validate.
                var valid = this[propertyInfo.Name];

                OnPropertyChanged(propertyInfo.Name);
            }
        }

        OnPropertyChanged("Error");
    }
}
