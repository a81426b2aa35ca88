/*
 * Drives the security settings tab: it shows and changes the two-factor authentication state and
 * changes the account password. When the tab opens, it asks IUserManager on a thread-pool thread
 * whether 2FA is on and for the setup code and barcode image. Results that arrive after the
 * session generation has changed are dropped. Enabling or disabling 2FA is confirmed through a
 * code-entry dialog, and the toggle returns to the last known server state if that dialog fails or
 * is dismissed. The new password is scored as it is typed, the change command stays disabled until
 * the score is full, and a successful change requests sign-out.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Avalonia.Media;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Session;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main.Settings.Dialogs;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.ViewModels.Main.Settings;

public sealed partial class SecuritySettingsViewModel : ViewModelBase, ITabLifecycle
{
    private readonly IUserManager _userManager;
    private readonly ISessionService _session;
    private readonly IClipboardService _clipboard;
    private readonly IDialogService _dialogs;
    /// <summary>
    /// Used only to resolve the code-entry dialog view model in ConfirmTwoFactorChangeAsync.
    /// </summary>
    private readonly IServiceProvider _services;

    [ObservableProperty]
    private bool _isTwoFactorEnabled;

    /// <summary>
    /// Toggle value that can differ from IsTwoFactorEnabled (last known server state) while a
    /// change is pending; SwitchTwoFactor reads it to choose between showing the next step and
    /// asking to disable.
    /// </summary>
    [ObservableProperty]
    private bool _enable2Fa;

    /// <summary>
    /// True while 2FA is not yet confirmed as enabled; SwitchTwoFactor opens the disable
    /// confirmation only when this is false.
    /// </summary>
    [ObservableProperty]
    private bool _isShowButtonNextStep;

    [ObservableProperty]
    private string _setupCode = string.Empty;

    [ObservableProperty]
    private byte[]? _barcodeImageBytes;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ChangePasswordCommand))]
    private string _currentPassword = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ChangePasswordCommand))]
    private string _newPassword = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ChangePasswordCommand))]
    private string _confirmPassword = string.Empty;

    /// <summary>
    /// Ranges from 0 to 100 in steps of 20 (score × 100 / 5).
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ChangePasswordCommand))]
    [NotifyPropertyChangedFor(nameof(IsPasswordStrong))]
    private double _passwordStrengthValue;

    /// <summary>
    /// Only a full score of 5 reaches 100, so the password needs a length of 6–50, a lowercase
    /// letter, an uppercase letter, a digit and one of !@#$%^&amp;*.
    /// </summary>
    public bool IsPasswordStrong => PasswordStrengthValue >= 100;

    [ObservableProperty]
    private string _passwordStrengthText = string.Empty;

    [ObservableProperty]
    private bool _isUnmaskCurrentPassword;

    [ObservableProperty]
    private bool _isUnmaskNewPassword;

    [ObservableProperty]
    private bool _isUnmaskConfirmPassword;

    /// <summary>
    /// PasswordPattern is the final check before sending; AllowedCharsPattern ignores length and
    /// also matches an empty string, so it only drives the live invalid-character feedback.
    /// </summary>
    private static readonly Regex PasswordPattern = new(@"^[a-zA-Z0-9!@#$%^&*]{6,50}$", RegexOptions.Compiled);
    private static readonly Regex AllowedCharsPattern = new(@"^[a-zA-Z0-9!@#$%^&*]*$", RegexOptions.Compiled);

    public SecuritySettingsViewModel(IUserManager userManager, ISessionService session, IClipboardService clipboard, IDialogService dialogs, IServiceProvider services)
    {
        _userManager = userManager;
        _session = session;
        _clipboard = clipboard;
        _dialogs = dialogs;
        _services = services;

        // Recomputes the strength text so it follows a culture change without the user retyping.
        LocalizationService.Instance.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(LocalizationService.CurrentCulture))
            {
                UpdatePasswordStrength(NewPassword);
            }
        };
    }

    public void OnTabActivated()
    {
        // Every time the Security tab is opened, refresh the 2FA state.
        _ = LoadTwoFactorStateAsync();
    }

    /// <summary>Clears security-sensitive state on sign-out so it never leaks to the next session.</summary>
    public void ClearForSignOut()
    {
        IsTwoFactorEnabled = false;
        Enable2Fa = false;
        // True here matches what LoadTwoFactorStateAsync sets when 2FA is off.
        IsShowButtonNextStep = true;
        SetupCode = string.Empty;
        BarcodeImageBytes = null;
    }

    public void OnTabDeactivated()
    {
    }

    public async Task LoadTwoFactorStateAsync()
    {
        IsBusy = true;
        // Captured before the await so that a sign-out or account switch during the call can be
        // detected by IsCurrent.
        var generation = _session.Generation;
        try
        {
            var accessToken = _session.AccessToken ?? string.Empty;

            var getEnable2FaResult = await Task.Run(() => _userManager.GetIsEnableTwoFactorAuthentication(new GetIsEnableTwoFactorAuthenticationRequest
            {
                AccessToken = accessToken
            }));

            // Returning here still runs the finally block, so IsBusy is reset.
            if (!_session.IsCurrent(generation)) return;

            var getEnable2FaResponse = TryDeserialize<GetIsEnableTwoFactorAuthenticationResponse>(ExtractApiJson(getEnable2FaResult));
            // A missing or unreadable response is treated as 2FA disabled.
            IsTwoFactorEnabled = getEnable2FaResponse?.Data ?? false;
            Enable2Fa = IsTwoFactorEnabled;
            IsShowButtonNextStep = !IsTwoFactorEnabled;

            // The setup code is fetched whether or not 2FA is already enabled.
            await RefreshSetupCodeAsync(accessToken);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task RefreshSetupCodeAsync(string accessToken)
    {
        // Captures its own generation because SwitchTwoFactor also calls this outside
        // LoadTwoFactorStateAsync.
        var generation = _session.Generation;
        var getSetupCodeResult = await Task.Run(() => _userManager.GetEnableTwoFactorAuthentication(new GetEnableTwoFactorAuthenticationRequest
        {
            AccessToken = accessToken
        }));

        // A result that arrives after the session changed belongs to the old account and is dropped.
        if (!_session.IsCurrent(generation)) return;

        var getSetupCodeResponse = TryDeserialize<GetEnableTwoFactorAuthenticationResponse>(ExtractApiJson(getSetupCodeResult));
        var data = getSetupCodeResponse?.Data;
        SetupCode = data?.SetupCode ?? string.Empty;
        // A missing URL or undecodable data leaves the image null.
        BarcodeImageBytes = DecodeBarcodeImage(data?.BarcodeImageUrl);
    }

    // The server returns barcodeImageUrl as a "data:image/png;base64,..." data URI.
    private static byte[]? DecodeBarcodeImage(string? barcodeImageUrl)
    {
        if (string.IsNullOrEmpty(barcodeImageUrl)) return null;

        // Only the png and jpeg prefixes are stripped; any other prefix stays in the string,
        // FromBase64String then throws, and the result is null.
        var base64 = barcodeImageUrl
            .Replace("data:image/png;base64,", string.Empty)
            .Replace("data:image/jpeg;base64,", string.Empty);

        try
        {
            return Convert.FromBase64String(base64);
        }
        catch (FormatException)
        {
            return null;
        }
    }

    [RelayCommand]
    private async Task SwitchTwoFactor()
    {
        // Switching on only shows the next step and fetches a setup code; the enable itself
        // happens in NextStep after code confirmation.
        if (Enable2Fa)
        {
            IsShowButtonNextStep = true;
            await RefreshSetupCodeAsync(_session.AccessToken ?? string.Empty);
            return;
        }

        // Switching off while the next step is still showing sends nothing; if 2FA is enabled,
        // disabling must first be confirmed with a code.
        if (!IsShowButtonNextStep)
        {
            await ConfirmTwoFactorChangeAsync(enabling: false);
        }
    }

    [RelayCommand]
    private Task NextStep() => ConfirmTwoFactorChangeAsync(enabling: true);

    /// <summary>Confirms a 2FA enable/disable with a TOTP code via <see cref="Enter2FactorCodeDialogViewModel"/> and applies the result.</summary>
    private async Task ConfirmTwoFactorChangeAsync(bool enabling)
    {
        var vm = _services.GetRequiredService<Enter2FactorCodeDialogViewModel>();
        vm.Initialize(enabling);
        var result = await _dialogs.ShowAsync<Enter2FactorCodeDialogResult>(vm);

        // A null result from a dismissed dialog, or a failure, restores the toggle to
        // IsTwoFactorEnabled.
        if (result?.Success == true)
        {
            // The new state comes from the dialog result and is not fetched again from the server.
            IsTwoFactorEnabled = result.TwoFactorEnabled;
            Enable2Fa = result.TwoFactorEnabled;
            IsShowButtonNextStep = !result.TwoFactorEnabled;
            Notify(IsTwoFactorEnabled
                ? "Two-factor authentication enabled."
                : "Two-factor authentication disabled.", NotificationLevel.Success);
        }
        else
        {
            Enable2Fa = IsTwoFactorEnabled;
            IsShowButtonNextStep = !IsTwoFactorEnabled;
        }
    }

    [RelayCommand]
    private Task CopySetupCode()
    {
        // Copies whatever SetupCode holds, which may be empty if the fetch failed.
        return _clipboard.SetTextAsync(SetupCode);
    }

    [RelayCommand]
    private void ToggleUnmaskCurrentPassword()
    {
        IsUnmaskCurrentPassword = !IsUnmaskCurrentPassword;
    }

    [RelayCommand]
    private void ToggleUnmaskNewPassword()
    {
        IsUnmaskNewPassword = !IsUnmaskNewPassword;
    }

    [RelayCommand]
    private void ToggleUnmaskConfirmPassword()
    {
        IsUnmaskConfirmPassword = !IsUnmaskConfirmPassword;
    }

    /// <summary>
    /// Generated hook that runs on every change to NewPassword, so the strength display tracks each
    /// keystroke.
    /// </summary>
    partial void OnNewPasswordChanged(string value) => UpdatePasswordStrength(value);

    private void UpdatePasswordStrength(string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            PasswordStrengthValue = 0;
            PasswordStrengthText = string.Empty;
            return;
        }

        // One point each for length in range, a lowercase letter, an uppercase letter, a digit and
        // a listed symbol. For example, "Abc123" scores 4, which gives 80 and "weak", while
        // "Abc12!" scores 5, which gives 100 and "strong".
        int score = 0;
        int length = password.Length;

        // A length outside 6–50 costs only this point: "Ab1!" still scores 4, which gives 80.
        if (length is >= 6 and <= 50)
            score++;

        if (password.Any(char.IsLower)) score++;
        if (password.Any(char.IsUpper)) score++;
        if (password.Any(char.IsNumber)) score++;
        if (password.Any(c => "!@#$%^&*".Contains(c))) score++;

        if (password.Contains(' '))
        {
            // Any space forces the value to 0 whatever else matched.
            score = -1;
        }

        PasswordStrengthValue = score == -1 ? 0 : (score * 100) / 5;
        PasswordStrengthText = score switch
        {
            -1 => LocalizationService.Instance["Register.PasswordStrengthNoSpaces"],
            <= 2 => LocalizationService.Instance["Register.PasswordStrengthVeryWeak"],
            3 or 4 => LocalizationService.Instance["Register.PasswordStrengthWeak"],
            _ => LocalizationService.Instance["Register.PasswordStrengthStrong"]
        };

        // Runs last so it overrides the score: "Abcdé1!" scores 5 through char.IsLower but is
        // shown as 0 with the invalid-characters text.
        if (!AllowedCharsPattern.IsMatch(password))
        {
            PasswordStrengthValue = 0;
            PasswordStrengthText = LocalizationService.Instance["Register.PasswordStrengthInvalidChars"];
        }
    }

    private bool CanChangePassword()
    {
        // Does not compare NewPassword with ConfirmPassword; a mismatch is reported only when the
        // command runs.
        return !string.IsNullOrEmpty(CurrentPassword)
               && !string.IsNullOrEmpty(NewPassword)
               && !string.IsNullOrEmpty(ConfirmPassword)
               && IsPasswordStrong;
    }

    [RelayCommand(CanExecute = nameof(CanChangePassword))]
    private async Task ChangePassword()
    {
        if (NewPassword != ConfirmPassword)
        {
            await NotifyDialog(LocalizationService.Instance["Settings.Security.PasswordMismatch"], DialogIcon.Error);
            return;
        }

        // Rechecks length and character set on the exact string that will be sent.
        if (!PasswordPattern.IsMatch(NewPassword))
        {
            await NotifyDialog(LocalizationService.Instance["Settings.Security.PasswordPatternInvalid"], DialogIcon.Error);
            return;
        }

        try
        {
            IsBusy = true;

            var request = new ChangePasswordRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                OldPassword = CurrentPassword,
                NewPassword = NewPassword,
                ConfirmPassword = ConfirmPassword
            };

            // Runs the manager call on the thread pool; the raw result is parsed with
            // ExtractApiJson and TryDeserialize, as for the 2FA calls.
            var result = await Task.Run(() => _userManager.HandleChangePassword(request));
            var response = TryDeserialize<SollaTro.Core.Entity.Response.BaseResponse>(ExtractApiJson(result));

            if (response?.Result == ExecutionResult.Status.Success)
            {
                Notify(LocalizationService.Instance["Settings.Security.PasswordChanged"], NotificationLevel.Success);
                // Clearing the fields also disables the command through CanChangePassword before
                // sign-out is requested.
                CurrentPassword = NewPassword = ConfirmPassword = string.Empty;

                // Drop back to the sign-in screen for a fresh login with the new password.
                WeakReferenceMessenger.Default.Send(new SignOutRequestedMessage(skipItemSaveFailureDialog: true));
            }
            else if (response?.ErrorCode is 2 or 3)
            {
                // Error codes 2 and 3 both get the incorrect-current-password message.
                await NotifyDialog(LocalizationService.Instance["Settings.Security.CurrentPasswordIncorrect"], DialogIcon.Error);
            }
            else
            {
                // Any other failure, including a response that cannot be parsed, gets the generic
                // failure message.
                await NotifyDialog(LocalizationService.Instance["Settings.Security.ChangePasswordFailed"], DialogIcon.Error);
            }
        }
        finally
        {
            // Reset even if the manager call throws.
            IsBusy = false;
        }
    }
}
