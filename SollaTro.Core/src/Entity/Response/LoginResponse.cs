/*
 * Login results. LoginResponse wraps LoginData, which holds access and refresh tokens, an optional
 * expiry, the user id and a UserInformationEntity. LoginDataSystem separately describes an account
 * with a nullable role, contact details, flags and a status label derived from Status.
 */
using SollaTro.Core.Entity.User;
using SollaTro.Core.Enums.AppSupport;
using System;

namespace SollaTro.Core.Entity.Response
{
    public class LoginResponse : BaseResponse
    {
        public LoginData Data { get; set; }
    }

    public class LoginData
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// Nullable, so a login result can omit an expiry.
        /// </summary>
        public DateTimeOffset? ExpiresAt { get; set; }
        public string UserId { get; set; }
        public UserInformationEntity UserInfo { get; set; }
    }

    public class LoginDataSystem
    {
        public string Id { get; set; }
        public string AccessToken { get; set; }
        public RoleUserEnum? RoleSupportAppId { get; set; }
        public string UserEmail { get; set; }
        public string Username { get; set; }
        public string FullName { get; set; }
        public string PhoneNumber { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Computed on every read rather than stored: a Status of 1 gives "Active", and any other
        /// value, such as 0 or 2, gives "Deactive".
        /// </summary>
        public string StatusText
        {
            get
            {
                if (Status == 1)
                {
                    return "Active";
                }
                return "Deactive";
            }
        }
        public bool TwoFactorEnabled { get; set; }
        public string MainDepartment { get; set; }
        public string Code { get; set; }
        public bool Deleted { get; set; }
        public string ProfilePhoto { get; set; }
    }
}
