/*
 * Registration form model that validates through an overridden string indexer. Each checked
 * field's setter skips equal values, marks the field touched, stores the value and raises change
 * for the field and its Error property. Each Error property reads the indexer, which computes the
 * message and stores it in ErrorCollection. Required-field messages appear only once the field is
 * touched or ShowRequiredErrors is set, and RefreshValidationText makes bindings reread them.
 * Focus flags are simple notifying properties, and Username starts focused.
 */
using System.Collections.Generic;

namespace SollaTro.Core.Dto.Starter
{
    public class RegisterDto : BaseDto
    {
        public RegisterDto()
        {
            // Includes CountryCode and ReferralId, which the indexer never checks; for those names
            // it returns an empty string.
            ListObj = new List<string>()
            {
                "Username",
                "Email",
                "Phone",
                "CountryCode",
                "Password",
                "RePassword",
                "ReferralId"
            };
        }

        private bool _usernameFocus = true;
        private bool _emailFocus;
        private bool _phoneFocus;
        private bool _countryCodeFocus;
        private bool _passwordFocus;
        private bool _rePasswordFocus;
        private bool _referralIdFocus;

        /// <summary>
        /// CountryCode and ReferralId have no touched flag because no required rule applies to
        /// them.
        /// </summary>
        private bool _usernameTouched;
        private bool _emailTouched;
        private bool _phoneTouched;
        private bool _passwordTouched;
        private bool _rePasswordTouched;

        /// <summary>
        /// Setting this raises nothing, so call RefreshValidationText afterwards for bound error
        /// texts to update.
        /// </summary>
        public bool ShowRequiredErrors { get; set; }

        /// <summary>
        /// Returns one field's current message, or an empty string when it is valid. Format and
        /// length checks run only on non-empty values, so an empty, untouched field stays silent.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string error = string.Empty;

                switch (columnName)
                {
                    case nameof(Username):
                        // Checks run in order: empty, under 3, over 20, then IsValidUsername.
                        // Example: "ab" gives UsernameTooShort and a 25-character name gives
                        // UsernameTooLong. Only lengths 3 to 20 reach the pattern check.
                        var u = Username ?? string.Empty;
                        if (u.Length == 0)
                        {
                            if (ShowRequiredErrors || _usernameTouched)
                                error = Localization.Get("PleaseEnterUsername");
                        }
                        else if (u.Length < 3)
                            error = Localization.Get("UsernameTooShort");
                        else if (u.Length > 20)
                            error = Localization.Get("UsernameTooLong");
                        else if (!IsValidUsername(u))
                            error = Localization.Get("UsernameInvalid");
                        break;
                    case nameof(Email):
                        // Format is checked before length, so a 60-character malformed address
                        // reports EmailInvalid rather than EmailTooLong.
                        var email = Email ?? string.Empty;
                        if (email.Length == 0)
                        {
                            if (ShowRequiredErrors || _emailTouched)
                                error = Localization.Get("PleaseEnterEmail");
                        }
                        else if (!IsValidEmail(email))
                            error = Localization.Get("EmailInvalid");
                        else if (email.Length > 50)
                            error = Localization.Get("EmailTooLong");
                        break;
                    case nameof(Phone):
                        var ph = Phone ?? string.Empty;
                        if (ph.Length == 0)
                        {
                            if (ShowRequiredErrors || _phoneTouched)
                                error = Localization.Get("PleaseEnterPhone");
                        }
                        else if (!IsValidPhone(ph))
                            error = Localization.Get("PhoneInvalid");
                        break;
                    case nameof(Password):
                        var p = Password ?? string.Empty;
                        // Password and RePassword get only the required check here, with no length
                        // or match test.
                        if (p.Length == 0 && (ShowRequiredErrors || _passwordTouched))
                            error = Localization.Get("PleaseEnterPassword");
                        break;
                    case nameof(RePassword):
                        var rp = RePassword ?? string.Empty;
                        if (rp.Length == 0 && (ShowRequiredErrors || _rePasswordTouched))
                            error = Localization.Get("PleaseRetypePassword");
                        break;
                }

                // Overwrites any existing entry with the latest result, empty string included, so
                // a cleared error replaces the stale message.
                if (ErrorCollection.ContainsKey(columnName))
                    ErrorCollection[columnName] = error;
                else if (error != null)
                    ErrorCollection.Add(columnName, error);

                return error;
            }
        }

        private string _username;
        public string Username
        {
            get => _username;
            set
            {
                // An equal assignment returns early, so it neither marks the field touched nor
                // notifies.
                if (_username == value) return;
                // Touched is decided from the old value, so this must run before the field is
                // overwritten.
                MarkTouched(ref _usernameTouched, _username, value);
                _username = value;
                OnPropertyChanged(nameof(Username));
                // Raising the Error property makes bindings rerun the indexer for this field.
                OnPropertyChanged(nameof(UsernameError));
            }
        }

        public bool UsernameFocus
        {
            get => _usernameFocus;
            set { _usernameFocus = value; OnPropertyChanged(nameof(UsernameFocus)); }
        }

        private string _email;
        public string Email
        {
            get => _email;
            set
            {
                if (_email == value) return;
                MarkTouched(ref _emailTouched, _email, value);
                _email = value;
                OnPropertyChanged(nameof(Email));
                OnPropertyChanged(nameof(EmailError));
            }
        }

        public bool EmailFocus
        {
            get => _emailFocus;
            set { _emailFocus = value; OnPropertyChanged(nameof(EmailFocus)); }
        }

        private string _phone;
        public string Phone
        {
            get => _phone;
            set
            {
                if (_phone == value) return;
                MarkTouched(ref _phoneTouched, _phone, value);
                _phone = value;
                OnPropertyChanged(nameof(Phone));
                OnPropertyChanged(nameof(PhoneError));
            }
        }

        public bool PhoneFocus
        {
            get => _phoneFocus;
            set { _phoneFocus = value; OnPropertyChanged(nameof(PhoneFocus)); }
        }

        private string _countryCode;
        public string CountryCode
        {
            get => _countryCode;
            set { _countryCode = value; OnPropertyChanged(nameof(CountryCode)); }
        }

        public bool CountryCodeFocus
        {
            get => _countryCodeFocus;
            set { _countryCodeFocus = value; OnPropertyChanged(nameof(CountryCodeFocus)); }
        }

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                if (_password == value) return;
                MarkTouched(ref _passwordTouched, _password, value);
                _password = value;
                OnPropertyChanged(nameof(Password));
                OnPropertyChanged(nameof(PasswordError));
            }
        }

        public bool PasswordFocus
        {
            get => _passwordFocus;
            set { _passwordFocus = value; OnPropertyChanged(nameof(PasswordFocus)); }
        }

        private string _rePassword;
        public string RePassword
        {
            get => _rePassword;
            set
            {
                if (_rePassword == value) return;
                MarkTouched(ref _rePasswordTouched, _rePassword, value);
                _rePassword = value;
                OnPropertyChanged(nameof(RePassword));
                OnPropertyChanged(nameof(RePasswordError));
            }
        }

        public bool RePasswordFocus
        {
            get => _rePasswordFocus;
            set { _rePasswordFocus = value; OnPropertyChanged(nameof(RePasswordFocus)); }
        }

        private string _referralId;
        public string ReferralId
        {
            get => _referralId;
            set { _referralId = value; OnPropertyChanged(nameof(ReferralId)); }
        }

        public bool ReferralIdFocus
        {
            get => _referralIdFocus;
            set { _referralIdFocus = value; OnPropertyChanged(nameof(ReferralIdFocus)); }
        }

        /// <summary>
        /// Each read reruns the indexer and updates ErrorCollection as a side effect.
        /// </summary>
        public string UsernameError => this[nameof(Username)];
        public string EmailError => this[nameof(Email)];
        public string PhoneError => this[nameof(Phone)];
        public string PasswordError => this[nameof(Password)];
        public string RePasswordError => this[nameof(RePassword)];

        /// <summary>
        /// Forces every error text to be recomputed, for example after ShowRequiredErrors changes.
        /// </summary>
        public void RefreshValidationText()
        {
            OnPropertyChanged(nameof(UsernameError));
            OnPropertyChanged(nameof(EmailError));
            OnPropertyChanged(nameof(PhoneError));
            OnPropertyChanged(nameof(PasswordError));
            OnPropertyChanged(nameof(RePasswordError));
        }

        /// <summary>
        /// Once set, the flag stays set. A field becomes touched if it had any earlier value, even
        /// an empty one, or receives non-empty text. Example: null to "" stays untouched, so an
        /// empty box bound at load shows no error. Then "" to "a" touches it, and clearing back to
        /// "" shows the required message.
        /// </summary>
        private static void MarkTouched(ref bool touched, string previous, string next)
        {
            if (touched)
                return;
            if (previous != null || !string.IsNullOrEmpty(next))
                touched = true;
        }
    }
}
