using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;

namespace SollaTro.App.ViewModels.Main.Settings.Dialogs;

/// <summary>
/// Result returned by the 2FA code dialog. Enable and disable share the
/// same dialog; in both modes the entered code is sent to the server,
/// which performs the requested transition.
/// </summary>
/// <param name="Success">False when the dialog was closed without a verified code.</param>
/// <param name="TwoFactorEnabled">
/// The two-factor state after the dialog closed successfully — true in
/// enable mode, false in disable mode. Drives the toggle state.
/// </param>
public sealed record Enter2FactorCodeDialogResult(bool Success, bool TwoFactorEnabled);

public sealed partial class Enter2FactorCodeDialogViewModel : DialogViewModelBase<Enter2FactorCodeDialogResult>
{
    private readonly IUserManager _userManager;
    private readonly ISessionService _session;
    private bool _isEnabling;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _enterCode = string.Empty;

    [ObservableProperty]
    private string? _errorMessage;

    public Enter2FactorCodeDialogViewModel(
        IUserManager userManager,
        ISessionService session)
    {
        _userManager = userManager;
        _session = session;
    }

    /// <summary>
    /// Call this before each show: _isEnabling defaults to false, which means disable mode.
    /// </summary>
    public void Initialize(bool isEnabling)
    {
        _isEnabling = isEnabling;
        EnterCode = string.Empty;
        ErrorMessage = null;
    }

    // Drop everything that is not a digit and clip the rest so the field
    // only ever holds at most 6 digits.
    partial void OnEnterCodeChanged(string value)
    {
        // Reassigning EnterCode re-enters this handler with the cleaned text, which then matches
        // and falls through; the return keeps the rest from running twice. For example,
        // "12a3456789" becomes "123456".
        var digits = new string((value ?? string.Empty).Where(char.IsDigit).Take(6).ToArray());
        if (!string.Equals(digits, value, System.StringComparison.Ordinal))
        {
            EnterCode = digits;
            return;
        }
        // An empty field keeps the current error, so the message set after a failed attempt
        // survives the field being cleared.
        if (!string.IsNullOrEmpty(value))
            ErrorMessage = null;
    }

    /// <summary>
    /// Confirm stays off until exactly six digits are present.
    /// </summary>
    private bool CanConfirm()
        => EnterCode.Length == 6;

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task Confirm()
    {
        IsBusy = true;
        ErrorMessage = null;
        try
        {
            if (_isEnabling)
            {
                var httpResult = await Task.Run(() => _userManager.PostEnableTwoFactorAuthentication(new PostEnableTwoFactorAuthenticationRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build(),
                    TwoFactorAuthentionCode = EnterCode
                }));

                var json = ExtractApiJson(httpResult);
                var result = json == null ? null : JsonConvert.DeserializeObject<PostEnableTwoFactorAuthenticationReponse>(json);
                // Enable counts as successful only when the server reports two-factor as on. A
                // missing body or failed parse counts as a wrong code.
                HandleResult(result?.Data?.TwoFactorEnabled == true);
            }
            else
            {
                var httpResult = await Task.Run(() => _userManager.PostDisableTwoFactorAuthentication(new PostDisableTwoFactorAuthenticationRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build(),
                    TwoFactorAuthentionCode = EnterCode
                }));

                var json = ExtractApiJson(httpResult);
                var result = json == null ? null : JsonConvert.DeserializeObject<PostDisableTwoFactorAuthenticationReponse>(json);
                // Disable succeeds only on an explicit false from the server. A null result also
                // fails here.
                HandleResult(result?.Data?.TwoFactorEnabled == false);
            }
        }
        finally
        {
            // This resets even if the call or deserialization throws; that exception still
            // propagates.
            IsBusy = false;
        }
    }

    private void HandleResult(bool success)
    {
        if (success)
        {
            Close(new Enter2FactorCodeDialogResult(true, TwoFactorEnabled: _isEnabling));
        }
        else
        {
            EnterCode = string.Empty;
            ErrorMessage = "Invalid verification code.";
        }
    }

    [RelayCommand]
    private void Cancel() => Close(null);
}
