/*
 * Implements IUserManager over a UserService it creates itself. It covers sign-in, registration,
 * passwords, settings, two-factor, heartbeat, tracking and live-chat calls. Most methods pass a
 * caller-built request straight through and attach no cancellation source. LoginSystem,
 * HandleLogin, HandleRegister and HandleForgotPassword instead take a dto, store a new
 * CancellationTokenSource on it, build the request from the dto's fields and give the request that
 * same source. Results come back from the service unchanged.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Starter;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Extensions;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Collections.Generic;

namespace SollaTro.Core.Business
{
    /// <summary>
    /// Manager for User business operations.
    /// Implements the Business layer in the three-layer architecture.
    /// </summary>
    public class UserManager : IUserManager
    {
        /// <summary>
        /// Set in the constructor and shared by every call; the manager holds no other state.
        /// </summary>
        private IUserService userService;

        public UserManager() { userService = new UserService(); }

        /// <summary>
        /// Update user information.
        /// </summary>
        public ExecutionResult UpdateUserInfo(UpdateUserInfoRequest request)
        {
            // Forwarded as built, so whatever CancellationToken the caller set, or none, reaches
            // the service untouched.
            return userService.UpdateUserInfo(request);
        }

        /// <summary>
        /// Get user details.
        /// </summary>
        public ExecutionResult UserDetails(BaseUserRequest request)
        {
            return userService.UserDetails(request);
        }

        public ExecutionResult LoginSystem(LoginDto dto, List<string> macs)
        {
            // The source is stored on the dto before the request is built, so the dto and the
            // request hold the same object and code keeping the dto can reach the source used for
            // this login. Each call replaces the dto's earlier source.
            dto.CancellationTokenSource = new System.Threading.CancellationTokenSource();
            // Username must be non-null, since Trim is called on it directly; "  admin " is sent
            // as "admin". A null Password is sent as an empty string.
            var request = new LoginSystemRequest
            {
                UserName = dto.Username.Trim(),
                Password = dto.Password ?? string.Empty,
                Macs = macs,
                CancellationToken = dto.CancellationTokenSource
            };
            // Returns whatever LoginSystemAsync returns, with no check of the result here.
            return userService.LoginSystemAsync(request);
        }

        public ExecutionResult HandleLogin(LoginDto dto, string twoFactorCode, string deviceId, string ip, string deviceInformation)
        {
            // Same shared-source pattern as LoginSystem, so the dto holds the source this login
            // request carries.
            dto.CancellationTokenSource = new System.Threading.CancellationTokenSource();
            // A null Password or two-factor code becomes an empty string. Device id, ip and device
            // information are sent as given, including null.
            var request = new LoginRequest
            {
                Username = dto.Username.Trim(),
                Password = dto.Password ?? string.Empty,
                TwoFactorAuthentionCode = twoFactorCode ?? string.Empty,
                DeviceIdentificationId = deviceId,
                Ip = ip,
                CancellationToken = dto.CancellationTokenSource,
                DeviceInformation = deviceInformation,
            };
            return userService.HandleLogin(request);
        }

        public ExecutionResult HandleRefreshToken(RefreshTokenRequest request)
        {
            // Unlike the login paths, no cancellation source is attached; the caller's request
            // goes through as built.
            return userService.HandleRefreshToken(request);
        }

        public ExecutionResult HandleRegister(RegisterDto dto, string deviceInformation)
        {
            dto.CancellationTokenSource = new System.Threading.CancellationTokenSource();
            // Username and Email are null-guarded before trimming, so null becomes an empty
            // string. Phone and Password pass as given, and CountryCode and ReferralId are carried
            // as Region and AffiliateId.
            var request = new RegisterRequest
            {
                Username = (dto.Username ?? string.Empty).Trim(),
                Email = (dto.Email ?? string.Empty).Trim(),
                Phone = (dto.Phone),
                Password = dto.Password,
                Region = dto.CountryCode,
                AffiliateId = dto.ReferralId,
                CancellationToken = dto.CancellationTokenSource,
                DeviceInformation = deviceInformation
            };
            return userService.HandleRegister(request);
        }

        /// <summary>
        /// Reactivate a deactivated account.
        /// </summary>
        public ExecutionResult ReactivateAccount(ReactivateAccountRequest request)
        {
            return userService.ReactivateAccount(request);
        }

        /// <summary>
        /// Resend activation email.
        /// </summary>
        public ExecutionResult ReSendActiveEmail(ResentActiveEmailRequest request)
        {
            return userService.ReSendActiveEmail(request);
        }

        public ExecutionResult HandleForgotPassword(ForgotPasswordDto dto, string deviceInformation)
        {
            dto.CancellationTokenSource = new System.Threading.CancellationTokenSource();
            // Email is trimmed with no null guard, so the dto must carry a non-null Email.
            var request = new ForgotPasswordRequest
            {
                Email = dto.Email.Trim(),
                CancellationToken = dto.CancellationTokenSource,
                DeviceInformation = deviceInformation
            };
            return userService.HandleForgotPassword(request);
        }

        public ExecutionResult HandleChangePassword(ChangePasswordRequest request)
        {
            return userService.HandleChangePassword(request);
        }

        public ExecutionResult GetParamsByType(BaseRequest request)
        {
            // The three param lookups differ only in request type: by type alone, by type and
            // name, and by type and code. All three forward unchanged.
            return userService.GetParamsByType(request);
        }

        public ExecutionResult GetParamByTypeAndName(GetParamByTypeAndNameRequest request)
        {
            return userService.GetParamByTypeAndName(request);
        }

        public ExecutionResult GetParamsByTypeAndCode(GetParamsByTypeAndCodeRequest request)
        {
            return userService.GetParamsByTypeAndCode(request);
        }

        public ExecutionResult HandleUserInformation(UserInformationRequest request)
        {
            return userService.HandleUserInformation(request);
        }

        public ExecutionResult UpdateVersionAppToDB(UpdateVersionToDbRequest request)
        {
            return userService.UpdateVersionAppToDB(request);
        }

        /// <summary>
        /// Heartbeat for the app.
        /// </summary>
        public ExecutionResult TouchAppHeartbeat(BaseRequest request)
        {
            // Forwarded like the other settings and tracking calls, with no cancellation source
            // added here.
            return userService.TouchAppHeartbeat(request);
        }

        public ExecutionResult UpdateTypeNetwork(UpdateTypeNetworkRequest request)
        {
            return userService.UpdateTypeNetwork(request);
        }

        public ExecutionResult HandleTracking1(TrackingRequest request)
        {
            // HandleTracking1 and HandleTracking2 take the same TrackingRequest type but call
            // separate service methods.
            return userService.HandleTracking1(request);
        }

        public ExecutionResult HandleTracking2(TrackingRequest request)
        {
            return userService.HandleTracking2(request);
        }

        public ExecutionResult InvoiceBillingSettingsView(InvoiceBillingSettingsViewRequest request)
        {
            // The View and Modify pairs for invoice billing, notifications, email and profile
            // settings each map one-to-one onto a service method of the same name.
            return userService.InvoiceBillingSettingsView(request);
        }

        public ExecutionResult InvoiceBillingSettingsModify(InvoiceBillingSettingsModifyRequest request)
        {
            return userService.InvoiceBillingSettingsModify(request);
        }

        public ExecutionResult NotificationSettingsView(NotificationSettingsViewRequest request)
        {
            return userService.NotificationSettingsView(request);
        }

        public ExecutionResult NotificationSettingsModify(NotificationSettingsModifyRequest request)
        {
            return userService.NotificationSettingsModify(request);
        }

        public ExecutionResult EmailSettingsView(EmailSettingsViewRequest request)
        {
            return userService.EmailSettingsView(request);
        }

        public ExecutionResult EmailSettingsModify(EmailSettingsModifyRequest request)
        {
            return userService.EmailSettingsModify(request);
        }

        public ExecutionResult ProfileSettingsView(ProfileSettingsViewRequest request)
        {
            return userService.ProfileSettingsView(request);
        }

        public ExecutionResult ProfileSettingsModify(ProfileSettingsModifyRequest request)
        {
            return userService.ProfileSettingsModify(request);
        }

        public ExecutionResult GetIsEnableTwoFactorAuthentication(GetIsEnableTwoFactorAuthenticationRequest request)
        {
            // The two-factor calls are five separate pass-throughs, each with its own request
            // type. No state is kept here between enabling and disabling.
            return userService.GetIsEnableTwoFactorAuthentication(request);
        }

        public ExecutionResult GetEnableTwoFactorAuthentication(GetEnableTwoFactorAuthenticationRequest request)
        {
            return userService.GetEnableTwoFactorAuthentication(request);
        }

        public ExecutionResult PostEnableTwoFactorAuthentication(PostEnableTwoFactorAuthenticationRequest request)
        {
            return userService.PostEnableTwoFactorAuthentication(request);
        }

        public ExecutionResult PostDisableTwoFactorAuthentication(PostDisableTwoFactorAuthenticationRequest request)
        {
            return userService.PostDisableTwoFactorAuthentication(request);
        }

        public ExecutionResult PrecheckTwoFactorEnabled(PrecheckTwoFactorEnabledRequest request)
        {
            return userService.PrecheckTwoFactorEnabled(request);
        }

        public ExecutionResult GetMessageTechLivechat(GetMessageTechLivechatRequest request)
        {
            // Live-chat reads and inserts go through the user service here, not through
            // TicketManager's GetListMessages.
            return userService.GetMessageTechLivechat(request);
        }

        public ExecutionResult InsertMessageTechLivechat(InsertMessageTechLivechatRequest request)
        {
            return userService.InsertMessageTechLivechat(request);
        }
    }
}
