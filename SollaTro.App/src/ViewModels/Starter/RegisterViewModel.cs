/*
 * Collects the sign-up form, validates it, and sends it to the user manager on a worker thread
 * behind the starter's splash. The phone country list filters as the search text changes, and the
 * default country comes from the machine's region. Each change to the form's password rescores the
 * strength bar against five criteria. After a successful sign-up the starter returns to sign-in,
 * and the login page's form gets the new user name. A failure maps the server's error code to a
 * message and shows the forgot-password link when the name or e-mail already exists.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Starter;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Starter;

/// <summary>
/// The sign-up page: the form, the phone country picker and the password strength bar. A new
/// account goes back to the sign-in page with its user name filled in.
/// </summary>
public sealed partial class RegisterViewModel : ViewModelBase
{
    private readonly IUserManager _users;
    private readonly IStarterNavigator _navigator;
    private readonly ILocalizationService _loc;
    private readonly IServiceProvider _services;
    /// <summary>
    /// The full country list, read once. FilteredCountries holds the part of it that the search
    /// matches.
    /// </summary>
    private readonly List<PhoneCountry> _countries = CountryPhoneCodeProvider.GetCountries();

    [ObservableProperty]
    private RegisterDto _form = new();

    /// <summary>ISO code of the selected phone country.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SelectedCountryText))]
    private string? _country;

    [ObservableProperty]
    private string? _countrySearch;

    [ObservableProperty]
    private bool _showCountrySelection;

    [ObservableProperty]
    private bool _showPassword;

    [ObservableProperty]
    private bool _showConfirmPassword;

    [ObservableProperty]
    private double _passwordStrength;

    [ObservableProperty]
    private IBrush _passwordStrengthBrush = Brushes.Red;

    [ObservableProperty]
    private string _passwordStrengthText = string.Empty;

    /// <summary>The forgot-password link shows once the server says the account already exists.</summary>
    [ObservableProperty]
    private bool _cancelVisible;

    public RegisterViewModel(IUserManager users, IStarterNavigator navigator, ILocalizationService loc, IServiceProvider services)
    {
        _users = users;
        _navigator = navigator;
        _loc = loc;
        _services = services;
        FilteredCountries = new ObservableCollection<PhoneCountry>(_countries);
        // The current region's country is preselected, falling back to the first one in the list.
        // With an empty list no country is set.
        var region = _countries.FirstOrDefault(c => c.Code == RegionInfo.CurrentRegion.TwoLetterISORegionName) ?? _countries.FirstOrDefault();
        if (region is not null)
            SelectCountry(region);
        // The handler listens to this form instance, so the strength bar follows only this
        // object's Password changes.
        Form.PropertyChanged += OnFormChanged;
    }

    public ObservableCollection<PhoneCountry> FilteredCountries { get; }

    /// <summary>
    /// Maps the selected ISO code to its dial code, or to an empty string when no country has that
    /// code.
    /// </summary>
    public string SelectedCountryText => _countries.FirstOrDefault(c => c.Code == Country)?.DialCode ?? string.Empty;

    /// <summary>
    /// Rebuilds the filtered list in place. A blank search shows every country. Otherwise a country
    /// matches on its name, ignoring case, or on its dial code exactly as typed, both compared
    /// against the trimmed text.
    /// </summary>
    partial void OnCountrySearchChanged(string? value)
    {
        FilteredCountries.Clear();
        foreach (var country in _countries.Where(c => string.IsNullOrWhiteSpace(value)
                     || c.Name.Contains(value.Trim(), StringComparison.OrdinalIgnoreCase)
                     || c.DialCode.Contains(value.Trim(), StringComparison.Ordinal)))
            FilteredCountries.Add(country);
    }

    private void OnFormChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(RegisterDto.Password))
            UpdatePasswordStrength(Form.Password);
    }

    /// <summary>The same scale as the security settings: one point for each of five criteria.</summary>
    private void UpdatePasswordStrength(string? password)
    {
        if (string.IsNullOrEmpty(password))
        {
            PasswordStrength = 0;
            PasswordStrengthText = string.Empty;
            return;
        }

        // Example: "Abc123!" scores 5 (length 7, lower, upper, digit, symbol), giving 100 percent
        // and Strong. "abcdef" scores 2 (length and lower only), giving 40 percent, VeryWeak and
        // red.
        var score = (password.Length is >= 6 and <= 50 ? 1 : 0) + (password.Any(char.IsLower) ? 1 : 0)
            + (password.Any(char.IsUpper) ? 1 : 0) + (password.Any(char.IsNumber) ? 1 : 0)
            + (password.Any(c => "!@#$%^&*".Contains(c)) ? 1 : 0);
        // A space overrides every other criterion: the bar drops to zero and the text asks for no
        // spaces. The brush then falls in the <= 2 case, so it is red.
        if (password.Contains(' '))
            score = -1;
        // Integer arithmetic on the score out of 5, so a score of 3 gives 3 * 100 / 5 = 60.
        PasswordStrength = score == -1 ? 0 : score * 100 / 5;
        PasswordStrengthText = _loc[score switch
        {
            -1 => "Register.PasswordStrengthNoSpaces",
            <= 2 => "Register.PasswordStrengthVeryWeak",
            3 or 4 => "Register.PasswordStrengthWeak",
            _ => "Register.PasswordStrengthStrong",
        }];
        PasswordStrengthBrush = score switch { <= 2 => Brushes.Red, 3 or 4 => Brushes.Orange, _ => Brushes.Green };
    }

    [RelayCommand]
    private void TogglePopup() => ShowCountrySelection = !ShowCountrySelection;

    [RelayCommand]
    private void SelectCountry(PhoneCountry country)
    {
        Country = country.Code;
        Form.CountryCode = country.Code;
        ShowCountrySelection = false;
    }

    [RelayCommand]
    private void TogglePasswordVisibility() => ShowPassword = !ShowPassword;

    [RelayCommand]
    private void ToggleConfirmPasswordVisibility() => ShowConfirmPassword = !ShowConfirmPassword;

    [RelayCommand]
    private async Task Register()
    {
        // Required-field errors are switched on and the texts refreshed before they are read, so
        // the check below sees the current validation state.
        Form.ShowRequiredErrors = true;
        Form.RefreshValidationText();
        if (new[] { Form.UsernameError, Form.EmailError, Form.PhoneError, Form.PasswordError, Form.RePasswordError }
            .Any(e => !string.IsNullOrEmpty(e)))
            return;
        // The confirmation must match exactly. This is checked after field validation and is
        // reported in a dialog, not as a field error.
        if (Form.Password != Form.RePassword)
        {
            await NotifyDialog(_loc["Starter.Register.PasswordMismatch"], DialogIcon.Error);
            return;
        }

        BaseResponse? reply;
        _navigator.ShowSplash(_loc["Starter.Register.Registering"]);
        try
        {
            IsBusy = true;
            // The blocking call runs on a worker thread. The finally below drops the splash and
            // the busy flag even if the call throws.
            var result = await Task.Run(() => _users.HandleRegister(Form, DeviceInformationBuilder.Build()));
            reply = TryDeserialize<BaseResponse>(ExtractApiJson(result));
        }
        finally
        {
            IsBusy = false;
            _navigator.HideSplash();
        }

        if (reply is { Result: ExecutionResult.Status.Success })
        {
            await NotifyDialog(_loc["Starter.Register.Success"], DialogIcon.Success);
            _navigator.ShowLogin();
            // The trimmed name is written into the form of the LoginViewModel that the container
            // returns, after that page is shown.
            _services.GetRequiredService<LoginViewModel>().Form.Username = Form.Username.Trim();
            return;
        }

        var code = (RegisterResult?)reply?.ErrorCode;
        // The forgot-password link stays visible only after a username-exists or e-mail-exists
        // reply. Any other outcome hides it again.
        CancelVisible = code is RegisterResult.USERNAME_EXIST or RegisterResult.EMAIL_EXIST;
        // A null reply takes priority over any code. Otherwise the error code picks the message,
        // and an unlisted code gets the generic failure.
        await NotifyDialog(_loc[reply is null ? "Starter.Login.ServerUnreachable" : code switch
        {
            RegisterResult.USERNAME_EXIST => "Starter.Register.UsernameExists",
            RegisterResult.EMAIL_EXIST => "Starter.Register.EmailExists",
            RegisterResult.WEAK_PASSWORD => "Starter.Register.WeakPassword",
            _ => "Starter.Register.Failed",
        }], DialogIcon.Error);
    }

    [RelayCommand]
    private void BackToLogin() => _navigator.ShowLogin();

    [RelayCommand]
    private void ForgotPassword() => _navigator.ShowForgotPassword();

    [RelayCommand]
    private void OpenTerms() => OpenUrl(StarterViewModel.WebsiteUrl + "/terms");
}
