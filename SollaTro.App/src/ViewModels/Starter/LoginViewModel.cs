using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Navigation;
using SollaTro.App.Services.Session;
using SollaTro.App.Services.Settings;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Starter;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Response;
using SollaTro.Core.Helper;
using SollaTro.Core.Sync;

namespace SollaTro.App.ViewModels.Starter;

/// <summary>
/// The sign-in page. A reply that asks for a second factor switches the starter to the two-factor
/// page, which sends the code through <see cref="LoginAsync"/> with the same form.
/// </summary>
public sealed partial class LoginViewModel : ViewModelBase
{
    private readonly IUserManager _users;
    private readonly ISessionService _session;
    private readonly ISettingsService _settings;
    private readonly INavigationService _navigation;
    private readonly ILocalizationService _loc;
    private readonly IServiceProvider _services;

    [ObservableProperty]
    private LoginDto _form = new();

    [ObservableProperty]
    private bool _isPasswordVisible;

    [ObservableProperty]
    private bool _rememberMe;

    public LoginViewModel(IUserManager users, ISessionService session, ISettingsService settings,
        INavigationService navigation, ILocalizationService loc, IServiceProvider services)
    {
        _users = users;
        _session = session;
        _settings = settings;
        _navigation = navigation;
        _loc = loc;
        _services = services;
        Reset();
    }

    /// <summary>The starter is the navigator; it is resolved late because it creates this page.</summary>
    private IStarterNavigator Navigator => _services.GetRequiredService<IStarterNavigator>();

    /// <summary>A fresh form: the saved user name is filled in only for a remembered user.</summary>
    public void Reset()
    {
        RememberMe = _settings.Current.RememberUser;
        Form = new LoginDto { Username = RememberMe ? _session.PeekSavedUsername() : null };
        IsPasswordVisible = false;
    }

    [RelayCommand]
    private void TogglePasswordVisibility() => IsPasswordVisible = !IsPasswordVisible;

    [RelayCommand]
    private Task Login() => LoginAsync(string.Empty);

    /// <summary>Cancels the sign-in request under way (Esc, or the cancel button).</summary>
    [RelayCommand]
    private void CancelLogin() => Form.CancellationTokenSource.Cancel();

    [RelayCommand]
    private void ForgotPassword() => Navigator.ShowForgotPassword();

    [RelayCommand]
    private void Register() => Navigator.ShowRegister();

    /// <summary>
    /// Signs in with the form and the given second-factor code (empty on the first step). Returns
    /// true when the session is set and the main shell is shown.
    /// </summary>
    public async Task<bool> LoginAsync(string twoFactorCode)
    {
        // Only an empty string counts as missing to the form, so an untouched field becomes one.
        Form.Username ??= string.Empty;
        Form.Password ??= string.Empty;
        if (!string.IsNullOrEmpty(Form.UsernameError) || !string.IsNullOrEmpty(Form.PasswordError))
            return false;

        var navigator = Navigator;
        navigator.ShowSplash(_loc["Starter.SigningIn"]);
        LoginResponse? reply;
        try
        {
            IsBusy = true;
            var result = await Task.Run(() => _users.HandleLogin(Form, twoFactorCode, DeviceFingerprint.Generate(),
                string.Empty, DeviceInformationBuilder.Build()));
            if (Form.CancellationTokenSource.IsCancellationRequested)
                return false;
            reply = TryDeserialize<LoginResponse>(ExtractApiJson(result));
        }
        finally
        {
            IsBusy = false;
            navigator.HideSplash();
        }

        if (reply is { Result: ExecutionResult.Status.Success } && !string.IsNullOrEmpty(reply.Data?.AccessToken))
        {
            CompleteLogin(reply.Data);
            return true;
        }

        var code = (LoginResult?)reply?.ErrorCode;
        if (code == LoginResult.NEED_TWO_FACTOR_CODE)
        {
            navigator.ShowTwoFactor();
            return false;
        }

        await NotifyDialog(_loc[code switch
        {
            null => "Starter.Login.ServerUnreachable",
            LoginResult.WRONG_PASSWORD => "Starter.Login.WrongPassword",
            LoginResult.ACCOUNT_NOT_EXIST => "Starter.Login.AccountNotExist",
            LoginResult.EMAIL_NOT_VERIFY => "Starter.Login.EmailNotVerified",
            LoginResult.BLOCKED => "Starter.Login.Blocked",
            LoginResult.DISABLED => "Starter.Login.Disabled",
            LoginResult.TWO_FACTOR_CODE_FAILED => "Starter.Login.TwoFactorCodeFailed",
            _ => "Starter.Login.Failed",
        }], DialogIcon.Error);
        return false;
    }

    private void CompleteLogin(LoginData data)
    {
        // The account's own user name (the SFTP drives are named after it), also when signed in with the e-mail.
        var username = string.IsNullOrWhiteSpace(data.UserInfo?.Username) ? Form.Username.Trim() : data.UserInfo.Username;
        // A different user signing in must not be restored on the next start in place of this one.
        if (!string.Equals(_session.PeekSavedUsername(), username, StringComparison.OrdinalIgnoreCase))
            _session.ForgetSavedUsername();

        _session.SetSession(data.UserId, username, Form.Password, data.AccessToken, TransferRegionPolicy.ToServerType(data.UserInfo?.Region),
            data.RefreshToken, data.ExpiresAt ?? SollaTro.Core.Auth.JwtAccessToken.ReadExpiry(data.AccessToken));
        _settings.Current.RememberUser = RememberMe;
        _settings.Save();
        Form.Password = null;
        _navigation.NavigateToMain();
    }
}
