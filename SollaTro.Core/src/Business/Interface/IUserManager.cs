/*
 * Contract for account operations. It covers parameters, profile, password, two-factor, invoice
 * billing, email and notification settings, app version and heartbeat reporting, token refresh,
 * login, registration and password recovery. Most calls take a request object, but login, register
 * and forgot password take DTOs plus plain strings.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Starter;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface IUserManager
{
    /// <summary>
    /// Reads parameters from a bare BaseRequest, while the next call adds a code through its own
    /// request type.
    /// </summary>
    ExecutionResult GetParamsByType(BaseRequest request);
    ExecutionResult GetParamsByTypeAndCode(GetParamsByTypeAndCodeRequest request);
    ExecutionResult HandleUserInformation(UserInformationRequest request);
    ExecutionResult ProfileSettingsModify(ProfileSettingsModifyRequest request);
    ExecutionResult HandleChangePassword(ChangePasswordRequest request);
    /// <summary>
    /// Two-factor handling is split into a status check, a Get and a Post call to enable it, and a
    /// disable call. PrecheckTwoFactorEnabled at the end is a further, separate check.
    /// </summary>
    ExecutionResult GetIsEnableTwoFactorAuthentication(GetIsEnableTwoFactorAuthenticationRequest request);
    ExecutionResult GetEnableTwoFactorAuthentication(GetEnableTwoFactorAuthenticationRequest request);
    ExecutionResult PostEnableTwoFactorAuthentication(PostEnableTwoFactorAuthenticationRequest request);
    ExecutionResult PostDisableTwoFactorAuthentication(PostDisableTwoFactorAuthenticationRequest request);
    ExecutionResult InvoiceBillingSettingsView(InvoiceBillingSettingsViewRequest request);
    ExecutionResult InvoiceBillingSettingsModify(InvoiceBillingSettingsModifyRequest request);
    ExecutionResult EmailSettingsView(EmailSettingsViewRequest request);
    ExecutionResult EmailSettingsModify(EmailSettingsModifyRequest request);
    ExecutionResult NotificationSettingsView(NotificationSettingsViewRequest request);
    ExecutionResult NotificationSettingsModify(NotificationSettingsModifyRequest request);
    ExecutionResult UpdateVersionAppToDB(UpdateVersionToDbRequest request);
    ExecutionResult TouchAppHeartbeat(BaseRequest request);
    ExecutionResult HandleRefreshToken(RefreshTokenRequest request);
    /// <summary>
    /// The two-factor code, device id, IP address and device description are all plain strings, so
    /// callers must pass them positionally in exactly this order.
    /// </summary>
    ExecutionResult HandleLogin(LoginDto dto, string twoFactorCode, string deviceId, string ip, string deviceInformation);
    ExecutionResult HandleRegister(RegisterDto dto, string deviceInformation);
    ExecutionResult HandleForgotPassword(ForgotPasswordDto dto, string deviceInformation);
    ExecutionResult PrecheckTwoFactorEnabled(PrecheckTwoFactorEnabledRequest request);
}
