using System.Collections.Generic;

namespace SollaTro.Core.Dto.Starter;

public class LoginDto : BaseDto
{
    private bool _usernameFocus = true;

    public LoginDto()
    {
        ListObj = new List<string>() { "Username", "Password" };
    }

    /// <summary>
    /// Only "" triggers an error. A field that has never been set is null and therefore shows no
    /// error until the user types and then clears it.
    /// </summary>
    public override string this[string columnName]
    {
        get
        {
            var error = string.Empty;
            switch (columnName)
            {
                case "Username":
                    if (Username == "") error = Localization.Get("PleaseEnterEmailLogin");
                    break;

                case "Password":
                    if (Password == "") error = Localization.Get("PleaseEnterPasswordLogin");
                    break;
            }

            // The entry for each column is overwritten on every evaluation. A valid field leaves
            // an empty string rather than removing its entry.
            if (ErrorCollection.ContainsKey(columnName)) ErrorCollection[columnName] = error;
            else if (error != null) ErrorCollection.Add(columnName, error);
            return error;
        }
    }

    private string _username;

    public string Username
    {
        get { return _username; }
        set
        {
            _username = value;
            OnPropertyChanged("Username");
            // The error properties have no backing field, so a change must be raised explicitly
            // for the bound error text to update.
            OnPropertyChanged("UsernameError");
        }
    }

    public bool UsernameFocus
    {
        get { return _usernameFocus; }
        set
        {
            _usernameFocus = value;
            OnPropertyChanged("UsernameFocus");
        }
    }

    private string _password;

    public string Password
    {
        get { return _password; }
        set
        {
            _password = value;
            OnPropertyChanged("Password");
            OnPropertyChanged("PasswordError");
        }
    }

    private bool _passwordFocus;

    public bool PasswordFocus
    {
        get { return _passwordFocus; }
        set
        {
            _passwordFocus = value;
            OnPropertyChanged("PasswordFocus");
        }
    }

    public string UsernameError => this["Username"];
    public string PasswordError => this["Password"];

    // Re-evaluate the error strings against the dictionary that is currently active. Bindings
    // to {Binding UsernameError} and {Binding PasswordError} only refresh when one of these
    // change notifications arrives, so a manual language switch must raise them or the
    // resolved sentence stays in the old language until the user edits the field again.
    public void RefreshValidationText()
    {
        OnPropertyChanged("UsernameError");
        OnPropertyChanged("PasswordError");
    }
}
