/*
 * User account operations: login, token refresh, registration and password flows, profile and
 * app-version updates, parameter lookups, tracking, settings for invoice billing, notifications,
 * email and profile, reactivation, two-factor setup and tech live-chat messages. Every member
 * takes one request object and returns ExecutionResult, so success and failure reach the caller
 * the same way.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface IUserService
{
    /// <summary>
    /// Despite the Async suffix, the signature returns ExecutionResult rather than a Task, so the
    /// caller gets the result directly from the call.
    /// </summary>
    ExecutionResult LoginSystemAsync(LoginSystemRequest request);

    ExecutionResult UserDetails(BaseUserRequest request);

    ExecutionResult UpdateUserInfo(UpdateUserInfoRequest request);

    ExecutionResult HandleUserInformation(UserInformationRequest request);
    
    ExecutionResult UpdateVersionAppToDB(UpdateVersionToDbRequest request);

    ExecutionResult TouchAppHeartbeat(BaseRequest request);

    ExecutionResult UpdateTypeNetwork(UpdateTypeNetworkRequest request);

    /// <summary>
    /// Same signature as ISystemUserService.HandleLogin; both take a LoginRequest.
    /// </summary>
    ExecutionResult HandleLogin(LoginRequest request);

    ExecutionResult HandleRefreshToken(RefreshTokenRequest request);
    
    ExecutionResult HandleRegister(RegisterRequest request);
    
    ExecutionResult HandleForgotPassword(ForgotPasswordRequest request);

    ExecutionResult HandleChangePassword(ChangePasswordRequest request);

    /// <summary>
    /// GetParamsByType takes only BaseRequest, while the by-name and by-code lookups below have
    /// dedicated request types.
    /// </summary>
    ExecutionResult GetParamsByType(BaseRequest request);
    ExecutionResult GetParamByTypeAndName(GetParamByTypeAndNameRequest request);

    ExecutionResult GetParamsByTypeAndCode(GetParamsByTypeAndCodeRequest request);

    /// <summary>
    /// HandleTracking1 and HandleTracking2 accept the same TrackingRequest type, so the method
    /// called, not the payload type, selects the handling.
    /// </summary>
    ExecutionResult HandleTracking1(TrackingRequest request);
    ExecutionResult HandleTracking2(TrackingRequest request);
    /// <summary>
    /// Each settings area comes as a View and Modify pair with separate request types.
    /// </summary>
    ExecutionResult InvoiceBillingSettingsView(InvoiceBillingSettingsViewRequest request);
    ExecutionResult InvoiceBillingSettingsModify(InvoiceBillingSettingsModifyRequest request);
    ExecutionResult NotificationSettingsView(NotificationSettingsViewRequest request);
    ExecutionResult NotificationSettingsModify(NotificationSettingsModifyRequest request);
    ExecutionResult EmailSettingsView(EmailSettingsViewRequest request);
    ExecutionResult EmailSettingsModify(EmailSettingsModifyRequest request);
    ExecutionResult ProfileSettingsView(ProfileSettingsViewRequest request);
    ExecutionResult ProfileSettingsModify(ProfileSettingsModifyRequest request);
    ExecutionResult ReactivateAccount(ReactivateAccountRequest request);
    ExecutionResult ReSendActiveEmail(ResentActiveEmailRequest request);

    /// <summary>
    /// Two-factor members: a status read, Get and Post methods for enabling, a Post for disabling
    /// and a pre-check, each with its own request type.
    /// </summary>
    ExecutionResult GetIsEnableTwoFactorAuthentication(GetIsEnableTwoFactorAuthenticationRequest request);
    ExecutionResult GetEnableTwoFactorAuthentication(GetEnableTwoFactorAuthenticationRequest request);
    ExecutionResult PostEnableTwoFactorAuthentication(PostEnableTwoFactorAuthenticationRequest request);
    ExecutionResult PostDisableTwoFactorAuthentication(PostDisableTwoFactorAuthenticationRequest request);
    ExecutionResult PrecheckTwoFactorEnabled(PrecheckTwoFactorEnabledRequest request);
    ExecutionResult GetMessageTechLivechat(GetMessageTechLivechatRequest request);

    ExecutionResult InsertMessageTechLivechat(InsertMessageTechLivechatRequest request);

}
