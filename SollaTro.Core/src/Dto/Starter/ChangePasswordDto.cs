/*
 * Backs a change-password form: old, new and confirm password values plus a focus flag for each,
 * with every setter raising a change notification by property name. Validation runs per field
 * through the overridden string indexer, which also records each result in ErrorCollection, and
 * ListObj names the three validated fields.
 */
using System.Collections.Generic;
using SollaTro.Core.Dto;


namespace SollaTro.Core.Dto.Starter;

public class ChangePasswordDto : BaseDto
{
    public ChangePasswordDto()
    {
        ListObj = new List<string>() { "OldPassword", "NewPassword", "ConfirmPassword" };
    }

    /// <summary>
    /// Flags a field only when its value is exactly an empty string. A null, never-set field
    /// returns string.Empty, and so does any column name not in the switch.
    /// </summary>
    public override string this[string columnName]
    {
        get
        {
            var error = string.Empty;
            switch (columnName)
            {
                case "OldPassword":
                    if (OldPassword == @"") error = "Please enter old password";
                    break;

                case "NewPassword":
                    if (NewPassword == @"") error = "Please enter new password";
                    break;

                case "ConfirmPassword":
                    if (ConfirmPassword == @"") error = "Please confirm new password";
                    break;
            }

            // Overwrites an existing entry, so ErrorCollection keeps one latest result per queried
            // column. That result is string.Empty when the field is valid, and empty results are
            // stored as well.
            if (ErrorCollection.ContainsKey(columnName)) ErrorCollection[columnName] = error;
            else if (error != null) ErrorCollection.Add(columnName, error);
            return error;
        }
    }

    private string _oldPassword;

    public string OldPassword
    {
        get { return _oldPassword; }
        set
        {
            _oldPassword = value;
            OnPropertyChanged("OldPassword");
        }
    }

    /// <summary>
    /// Old-password focus starts true, while the new and confirm focus flags start false.
    /// </summary>
    private bool _oldPasswordFocus = true;

    public bool OldPasswordFocus
    {
        get { return _oldPasswordFocus; }
        set
        {
            _oldPasswordFocus = value;
            OnPropertyChanged("OldPasswordFocus");
        }
    }

    private string _newPassword;

    public string NewPassword
    {
        get { return _newPassword; }
        set
        {
            _newPassword = value;
            OnPropertyChanged("NewPassword");
        }
    }

    private bool _newPasswordFocus;

    public bool NewPasswordFocus
    {
        get { return _newPasswordFocus; }
        set
        {
            _newPasswordFocus = value;
            OnPropertyChanged("NewPasswordFocus");
        }
    }


    private string _confirmPassword;

    public string ConfirmPassword
    {
        get { return _confirmPassword; }
        set
        {
            _confirmPassword = value;
            OnPropertyChanged("ConfirmPassword");
        }
    }

    private bool _confirmPasswordFocus;

    public bool ConfirmPasswordFocus
    {
        get { return _confirmPasswordFocus; }
        set
        {
            _confirmPasswordFocus = value;
            OnPropertyChanged("ConfirmPasswordFocus");
        }
    }
}
