using System.Collections.Generic;

namespace SollaTro.Core.Dto.Starter;

public class ForgotPasswordDto : BaseDto
{
    private bool _emailFocus = true;

    public ForgotPasswordDto()
    {
        ListObj = new List<string>() { "Email" };
    }

    /// <summary>
    /// An empty email gets the required message, and a non-empty one is checked for format. Null
    /// goes to IsValidEmail rather than to the required check.
    /// </summary>
    public override string this[string columnName]
    {
        get
        {
            var error = string.Empty;
            if (columnName == "Email")
            {
                if (Email == "")
                    error = Localization.Get("ValidationForgotPasswordEmailRequired");
                else if (!IsValidEmail(Email))
                    error = Localization.Get("ValidationEmailInvalid");
            }

            // The collection holds one entry per column, so repeated validation updates it in
            // place rather than adding duplicates.
            if (ErrorCollection.ContainsKey(columnName)) ErrorCollection[columnName] = error;
            else if (error != null) ErrorCollection.Add(columnName, error);
            return error;
        }
    }

    private string _email;

    public string Email
    {
        get { return _email; }
        set
        {
            _email = value;
            OnPropertyChanged("Email");
            // EmailError is computed from the indexer, so it has to be re-raised here or the error
            // text would stay stale.
            OnPropertyChanged("EmailError");
        }
    }

    public bool EmailFocus
    {
        get { return _emailFocus; }
        set
        {
            _emailFocus = value;
            OnPropertyChanged("EmailFocus");
        }
    }

    public string EmailError => this["Email"];

    // Re-evaluate the error strings against the dictionary that is currently active. Bindings to
    // {Binding EmailError} only refresh when one of these change notifications arrives, so a
    // language switch must raise the notification or the resolved sentence stays in the old
    // language until the user edits the field.
    public void RefreshValidationText()
    {
        OnPropertyChanged("EmailError");
    }
}
