/*
 * Holds a support-app user's profile for data binding. Each property setter stores its backing
 * member and raises OnPropertyChanged with the property's name, and the JsonProperty attributes
 * fix the JSON keys Newtonsoft uses. One Map overload builds a new instance from a login result.
 * The other unwraps the user already held inside an Informations object. RoleShow turns the role
 * enum into a display label.
 */
namespace SollaTro.Core.Dto.AppSupport;

using SollaTro.Core.Entity.AppSupport;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.AppSupport;
using Newtonsoft.Json;

public class UserSystemInformationDto : BaseDto
{
    /// <summary>
    /// The backing members are auto-properties rather than fields; this one is private, so
    /// Newtonsoft skips it and only the attributed public property is serialized.
    /// </summary>
    private string _id { get; set; }
    [JsonProperty("Id")]
    public string Id
    {
        get
        {
            return this._id;
        }
        set
        {
            this._id = value;
            // The name is a literal string, so renaming the property without renaming this string
            // leaves bindings listening for a name that is never raised.
            this.OnPropertyChanged("Id");
        }
    }

    private string _accessToken { get; set; }
    [JsonProperty("AccessToken")]
    public string AccessToken
    {
        get
        {
            return this._accessToken;
        }
        set
        {
            this._accessToken = value;
            this.OnPropertyChanged("AccessToken");
        }
    }

    private RoleUserEnum _roleSupportAppId { get; set; }
    [JsonProperty("RoleSupportAppId")]
    public RoleUserEnum RoleSupportAppId
    {
        get
        {
            return this._roleSupportAppId;
        }
        set
        {
            this._roleSupportAppId = value;
            this.OnPropertyChanged("RoleSupportAppId");
        }
    }

    private string _userEmail { get; set; }
    [JsonProperty("UserEmail")]
    public string UserEmail
    {
        get
        {
            return this._userEmail;
        }
        set
        {
            this._userEmail = value;
            this.OnPropertyChanged("UserEmail");
        }
    }

    private string _username { get; set; }
    [JsonProperty("Username")]
    public string Username
    {
        get
        {
            return this._username;
        }
        set
        {
            this._username = value;
            this.OnPropertyChanged("Username");
        }
    }

    private string _fullName { get; set; }
    [JsonProperty("FullName")]
    public string FullName
    {
        get
        {
            return this._fullName;
        }
        set
        {
            this._fullName = value;
            this.OnPropertyChanged("FullName");
        }
    }

    private string _phoneNumber { get; set; }
    [JsonProperty("PhoneNumber")]
    public string PhoneNumber
    {
        get
        {
            return this._phoneNumber;
        }
        set
        {
            this._phoneNumber = value;
            this.OnPropertyChanged("PhoneNumber");
        }
    }

    private int _status { get; set; }
    [JsonProperty("Status")]
    public int Status
    {
        get
        {
            return this._status;
        }
        set
        {
            this._status = value;
            this.OnPropertyChanged("Status");
        }
    }

    private string _statusText { get; set; }
    [JsonProperty("StatusText")]
    public string StatusText
    {
        get
        {
            return this._statusText;
        }
        set
        {
            this._statusText = value;
            this.OnPropertyChanged("StatusText");
        }
    }

    private bool _twoFactorEnabled { get; set; }
    [JsonProperty("TwoFactorEnabled")]
    public bool TwoFactorEnabled
    {
        get
        {
            return this._twoFactorEnabled;
        }
        set
        {
            this._twoFactorEnabled = value;
            this.OnPropertyChanged("TwoFactorEnabled");
        }
    }

    /// <summary>
    /// This backing member is public, unlike the ones above it, so Newtonsoft also writes it under
    /// the key "_mainDepartment" next to "MainDepartment"; the same holds for the public backing
    /// members below.
    /// </summary>
    public string _mainDepartment { get; set; }
    [JsonProperty("MainDepartment")]
    public string MainDepartment
    {
        get
        {
            return this._mainDepartment;
        }
        set
        {
            this._mainDepartment = value;
            this.OnPropertyChanged("MainDepartment");
        }
    }

    public string _code { get; set; }
    [JsonProperty("Code")]
    public string Code
    {
        get
        {
            return this._code;
        }
        set
        {
            this._code = value;
            this.OnPropertyChanged("Code");
        }
    }

    public bool _deleted { get; set; }
    [JsonProperty("Deleted")]
    public bool Deleted
    {
        get
        {
            return this._deleted;
        }
        set
        {
            this._deleted = value;
            this.OnPropertyChanged("Deleted");
        }
    }

    public string _profilePhoto { get; set; }
    [JsonProperty("ProfilePhoto")]
    public string ProfilePhoto
    {
        get
        {
            return this._profilePhoto;
        }
        set
        {
            this._profilePhoto = value;
            this.OnPropertyChanged("ProfilePhoto");
        }
    }

    public string _profilePhotoUrl { get; set; }
    [JsonProperty("ProfilePhotoUrl")]
    public string ProfilePhotoUrl
    {
        get
        {
            return this._profilePhotoUrl;
        }
        set
        {
            this._profilePhotoUrl = value;
            this.OnPropertyChanged("ProfilePhotoUrl");
        }
    }

    /// <summary>
    /// This is a plain auto-property with no change notification, and neither Map overload sets it,
    /// so it stays null until assigned and setting it does not refresh bindings.
    /// </summary>
    public byte[] ProfileImage { get; set; } = null;

    // = Custom =
    public static UserSystemInformationDto Map(LoginDataSystem result)
    {
        // Null input gives null output rather than an empty instance.
        if (result is null)
        {
            return null;
        }
        else
        {
            return new UserSystemInformationDto
            {
                Id = result.Id,
                AccessToken = result.AccessToken,
                UserEmail = result.UserEmail,
                FullName = result.FullName,
                Username = result.Username,
                RoleSupportAppId = result.RoleSupportAppId.Value,
                Status = result.Status,
                StatusText = result.StatusText,
                PhoneNumber = result.PhoneNumber,
                MainDepartment = result.MainDepartment,
                Code = result.Code,
                Deleted = result.Deleted,
                ProfilePhoto = result.ProfilePhoto,
                ProfilePhotoUrl = "/"+result.UserEmail+".jpg"
            };
        }
    }

    /// <summary>
    /// This returns the very instance held in result.User rather than a copy, so later edits to
    /// either are seen through both.
    /// </summary>
    public static UserSystemInformationDto Map(Informations result)
    {
        if (result is null || result.User is null)
        {
            return null;
        }
        else
        {
            return result.User;
        }
    }

    public string RoleShow
    {
        get
        {
            // RoleShow raises no notification of its own; setting RoleSupportAppId raises only
            // "RoleSupportAppId", so a binding on RoleShow does not refresh by itself. Any role
            // other than these three shows "None".
            return this.RoleSupportAppId switch
            {
                RoleUserEnum.ADMINISTRATOR => "Administrator",
                RoleUserEnum.TECHNICAL_SUPPORT => "Technical Support",
                RoleUserEnum.SOFTWARE_SUPPORT => "Software Support",
                _ => "None",
            };
        }
    }
}
