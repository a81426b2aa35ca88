/*
 * Sends the forgot-password form to the user manager on a worker thread while the starter's splash
 * covers the page, then reports the outcome in a dialog. On success the starter returns to the
 * sign-in page. A reply that cannot be read shows the server-unreachable message, and any other
 * failure says the e-mail does not exist.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Starter;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Starter;

/// <summary>Asks the server to send a password-reset e-mail to the account's address.</summary>
public sealed partial class ForgotPasswordViewModel : ViewModelBase
{
    private readonly IUserManager _users;
    private readonly IStarterNavigator _navigator;
    private readonly ILocalizationService _loc;

    [ObservableProperty]
    private ForgotPasswordDto _form = new();

    public ForgotPasswordViewModel(IUserManager users, IStarterNavigator navigator, ILocalizationService loc)
    {
        _users = users;
        _navigator = navigator;
        _loc = loc;
    }

    [RelayCommand]
    private async Task Send()
    {
        // A null e-mail becomes an empty string, so the error check below reads the field as a
        // value rather than as untouched.
        Form.Email ??= string.Empty;
        if (!string.IsNullOrEmpty(Form.EmailError))
            return;

        BaseResponse? reply;
        _navigator.ShowSplash(_loc["Starter.ForgotPassword.Sending"]);
        try
        {
            IsBusy = true;
            var result = await Task.Run(() => _users.HandleForgotPassword(Form, DeviceInformationBuilder.Build()));
            reply = TryDeserialize<BaseResponse>(ExtractApiJson(result));
        }
        finally
        {
            // The finally clears the busy flag and the splash even when the request or the parsing
            // throws, so the page does not stay covered.
            IsBusy = false;
            _navigator.HideSplash();
        }

        if (reply is { Result: ExecutionResult.Status.Success })
        {
            await NotifyDialog(_loc["Starter.ForgotPassword.Sent"], DialogIcon.Success);
            _navigator.ShowLogin();
        }
        else
        {
            // A null reply means nothing readable came back. Any readable failure is reported as
            // an unknown address.
            await NotifyDialog(_loc[reply is null ? "Starter.Login.ServerUnreachable" : "Starter.ForgotPassword.EmailNotExist"], DialogIcon.Error);
        }
    }

    [RelayCommand]
    private void BackToLogin() => _navigator.ShowLogin();
}
