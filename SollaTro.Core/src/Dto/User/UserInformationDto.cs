/*
 * Turns a user information entity into a bindable user profile model. Setting raw values such as
 * storage, image counts, balances or the profile photo immediately recomputes the dependent
 * display values: readable sizes, usage percents, brush names, the recharge warning and the
 * decoded image bytes. Star level, its tooltip, percent to prime and region display are instead
 * computed on every read. Each setter recomputes from the current state, so the order of
 * assignments in Map decides which intermediate results get overwritten.
 */
using SollaTro.Core.Entity.Application;
using SollaTro.Core.Enums.User;
using SollaTro.Core.Extensions;
using SollaTro.Core.Helper.Unit;
using Newtonsoft.Json;
using SollaTro.Core.Entity.User;
using System;

namespace SollaTro.Core.Dto.User;

public class UserInformationDto : BaseDto
{
    /// <summary>
    /// The backing stores are private auto-properties rather than fields; JsonProperty names appear
    /// only on the public properties.
    /// </summary>
    private string _username { get; set; }
    private string _email { get; set; }
    private string _fullName { get; set; }
    private string _phone { get; set; }
    private UserGender? _gender { get; set; }
    private string _genderShow { get; set; }
    private string _affiliateId { get; set; }
    private DateTime? _birthday { get; set; }
    private string _birthdayShow { get; set; }
    private long _registerAt { get; set; }
    private string _registerAtShow { get; set; }
    private bool _isPrime { get; set; }
    private bool _isAllowCopyZToC { get; set; }
    private string _profilePhoto { get; set; }
    private long _storageUsed { get; set; }
    private int _storageUsedPersent { get; set; }
    private string _storageUsedProgressColor { get; set; }
    private string _storageUsedHumanReadable { get; set; }
    private long _storageThreshold { get; set; }
    private string _storageThresholdHumanReadable { get; set; }
    private long _storageYUsed { get; set; }
    private int _storageYUsedPersent { get; set; }
    private string _storageYUsedProgressColor { get; set; }
    private string _storageYUsedHumanReadable { get; set; }
    private long _storageYThreshold { get; set; }
    private string _storageYThresholdHumanReadable { get; set; }
    private int _totalImage { get; set; }
    private int _imageThreshold { get; set; }
    private int _imageUsedPersent { get; set; }
    private string _imageUsedProgressColor { get; set; }
    private bool _isWarningRecharge { get; set; }
    private bool _isShowWarningLowBalance { get; set; }

    /// <summary>
    /// Money values are doubles while MinAmountToPrimeUser is a decimal, so PercentToPrime converts
    /// the balance before dividing.
    /// </summary>
    private double _balance { get; set; }
    private double _balanceStaking { get; set; }
    private double _extraBalanceRental { get; set; }
    private double _totalCashbackBalance { get; set; }
    private decimal _minAmountToPrimeUser { get; set; }

    private double _totalUsedEstimate { get; set; }
    private double _recharged { get; set; }
    private int _rechargeCount { get; set; }
    private int _classifyId { get; set; }
    private DateTime? _expiredRequestDownload { get; set; }
    public int? NumberOfBill { get; set; }

    [JsonProperty("Balance")]
    public double Balance
    {
        get => _balance;
        set
        {
            _balance = value;
            // Changing the main balance re-evaluates the low-balance warning, which also reads
            // ExtraBalanceRental.
            UpdateIsWarningRecharge();
        }
    }

    [JsonProperty("BalanceStaking")]
    public double BalanceStaking
    {
        get => _balanceStaking;
        set
        {
            _balanceStaking = value;
        }
    }

    [JsonProperty("ExtraBalanceRental")]
    public double ExtraBalanceRental
    {
        get => _extraBalanceRental;
        set
        {
            _extraBalanceRental = value;
            // The extra rental balance is part of the same sum, so it also re-evaluates the
            // warning.
            UpdateIsWarningRecharge();
        }
    }

    [JsonProperty("TotalCashbackBalance")]
    public double TotalCashbackBalance
    {
        get => _totalCashbackBalance;
        set
        {
            _totalCashbackBalance = value;
        }
    }

    [JsonProperty("MinAmountToPrimeUser")]
    public decimal MinAmountToPrimeUser
    {
        get => _minAmountToPrimeUser;
        set
        {
            _minAmountToPrimeUser = value;
        }
    }

    /// <summary>
    /// Sum of main and extra rental balance, recomputed on each read; BalanceStaking and
    /// TotalCashbackBalance are not included.
    /// </summary>
    public double TotalMainAndExtraBalance
    {
        get
        {
            return _balance + _extraBalanceRental;
        }
    }

    /// <summary>
    /// Prime users always get five stars; otherwise the first threshold met by the cumulative
    /// recharge, checked from the top, sets the level, e.g. 1200 gives 2 and 499.99 gives 0.
    /// </summary>
    public int StarLevel
    {
        get
        {
            if (IsPrime == true)
            {
                return 5;
            }
            if (_recharged >= 2000)
            {
                return 4;
            }
            if (_recharged >= 1500)
            {
                return 3;
            }
            if (_recharged >= 1000)
            {
                return 2;
            }
            if (_recharged >= 500)
            {
                return 1;
            }
            return 0;
        }
    }

    public string ToolTipStarLevel
    {
        get
        {
            if (IsPrime == true)
            {
                // The dollar sign is literal text before the interpolated amount, e.g. "$1200".
                return $"You're PRIME user, accumulated ${_recharged}";
            }
            // Zero or a negative recharge counts as unpaid.
            if (_recharged > 0)
            {
                return $"You're PAID user, accumulated ${_recharged}";
            }
            return $"You're UNPAID user, accumulated ${_recharged}";
        }
    }

    /// <summary>
    /// Balance as a percent of the prime minimum, rounded to two decimals and capped at 100, e.g.
    /// 37.5 of 150 gives 25.00 while 300 of 200 is capped to 100. A non-positive minimum yields
    /// zero and avoids division by zero.
    /// </summary>
    public decimal PercentToPrime
    {
        get
        {
            if (_minAmountToPrimeUser > decimal.Zero)
            {
                // Math.Round on a decimal uses banker's rounding by default, so a midpoint such as
                // 12.345 becomes 12.34.
                var result = Math.Round(Convert.ToDecimal(_balance) / _minAmountToPrimeUser * (decimal)(100d), 2);
                // Only the upper bound is clamped, so a negative balance gives a negative percent.
                if (result > (decimal)(100d))
                {
                    return (decimal)(100d);
                }
                return result;
            }
            return decimal.Zero;
        }
    }

    [JsonProperty("TotalUsedEstimate")]
    public double TotalUsedEstimate
    {
        get => _totalUsedEstimate;
        set
        {
            _totalUsedEstimate = value;
        }
    }

    [JsonProperty("Recharged")]
    public double Recharged
    {
        get => _recharged;
        set
        {
            _recharged = value;
        }
    }

    [JsonProperty("RechargeCount")]
    public int RechargeCount
    {
        get => _rechargeCount;
        set
        {
            _rechargeCount = value;
        }
    }

    [JsonProperty("StorageUsed")]
    public long StorageUsed
    {
        get => _storageUsed;
        set
        {
            _storageUsed = value;
            // Each storage setter recomputes both readable strings and, when a threshold exists,
            // the percent and color.
            ProcessStorageHumanReadable();
        }
    }

    [JsonProperty("StorageThreshold")]
    public long StorageThreshold
    {
        get => _storageThreshold;
        set
        {
            _storageThreshold = value;
            ProcessStorageHumanReadable();
        }
    }

    [JsonProperty("StorageYUsed")]
    public long StorageYUsed
    {
        get => _storageYUsed;
        set
        {
            _storageYUsed = value;
            // The Y storage pair triggers the same recomputation through its own method.
            ProcessStorageYHumanReadable();
        }
    }

    [JsonProperty("StorageYThreshold")]
    public long StorageYThreshold
    {
        get => _storageYThreshold;
        set
        {
            _storageYThreshold = value;
            ProcessStorageYHumanReadable();
        }
    }

    [JsonProperty("TotalImage")]
    public int TotalImage
    {
        get => _totalImage;
        set
        {
            _totalImage = value;
            // Image count and threshold share ProcessImageUsed, so setting either one refreshes
            // the percent.
            ProcessImageUsed();
        }
    }

    [JsonProperty("ImageThreshold")]
    public int ImageThreshold
    {
        get => _imageThreshold;
        set
        {
            _imageThreshold = value;
            ProcessImageUsed();
        }
    }

    private void UpdateIsWarningRecharge()
    {
        var mainBalance = Balance + ExtraBalanceRental;
        // The warning turns on strictly below 10: 6 + 3 gives true, while 7 + 3 gives false.
        IsWarningRecharge = mainBalance < 10;
    }

    [JsonProperty("ProfilePhoto")]
    public string ProfilePhoto
    {
        get => _profilePhoto;
        set
        {
            _profilePhoto = value;
            // Setting the photo string also tries to decode it into ProfileImage.
            ProcessProfilePhoto();
        }
    }
    /// <summary>
    /// Holds raw bytes decoded from a base64 data URI; it stays unchanged when the photo string is
    /// in any other form.
    /// </summary>
    public byte[] ProfileImage { get; set; }

    [JsonProperty("Region")]
    public string Region { get; set; }

    [JsonProperty("CountryCode")]
    public string CountryCode { get; set; }

    /// <summary>
    /// Prefers CountryCode unless it is null, empty or whitespace, then falls back to Region, which
    /// may itself be null.
    /// </summary>
    public string RegionDisplay
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(CountryCode))
            {
                return CountryCode;
            }
            return Region;
        }
    }

    [JsonProperty("Username")]
    public string Username
    {
        get => _username;
        set { _username = value; OnPropertyChanged("Username"); }
    }

    [JsonProperty("Email")]
    public string Email
    {
        get => _email;
        set { _email = value; OnPropertyChanged("Email"); }
    }

    [JsonProperty("FullName")]
    public string FullName
    {
        get => _fullName;
        set { _fullName = value; OnPropertyChanged("FullName"); }
    }

    [JsonProperty("Phone")]
    public string Phone
    {
        get => _phone;
        set { _phone = value; OnPropertyChanged("Phone"); }
    }

    [JsonProperty("Gender")]
    public UserGender? Gender
    {
        get => _gender;
        // GenderLabel is derived from the gender, so both names are notified together.
        set { _gender = value; OnPropertyChanged("Gender"); OnPropertyChanged("GenderLabel"); }
    }

    /// <summary>
    /// Null whenever no gender is set.
    /// </summary>
    public string GenderLabel => _gender?.GetDescription();

    [JsonProperty("AffiliateId")]
    public string AffiliateId
    {
        get => _affiliateId;
        set { _affiliateId = value; OnPropertyChanged("AffiliateId"); }
    }

    [JsonProperty("Birthday")]
    public DateTime? Birthday
    {
        get => _birthday;
        set { _birthday = value; OnPropertyChanged("Birthday"); }
    }

    [JsonProperty("RegisterAt")]
    public long RegisterAt
    {
        get => _registerAt;
        set { _registerAt = value; OnPropertyChanged("RegisterAt"); }
    }

    [JsonProperty("IsPrime")]
    public bool IsPrime
    {
        get => _isPrime;
        set { _isPrime = value; OnPropertyChanged("IsPrime"); }
    }

    public bool IsAllowCopyZToC
    {
        get { return _isAllowCopyZToC; }
        set { _isAllowCopyZToC = value; OnPropertyChanged("IsAllowCopyZToC"); }
    }

    public string StorageUsedHumanReadable
    {
        get => _storageUsedHumanReadable;
        set
        { _storageUsedHumanReadable = value; OnPropertyChanged("StorageUsedHumanReadable"); }
    }

    public string StorageThresholdHumanReadable
    {
        get => _storageThresholdHumanReadable;
        set
        { _storageThresholdHumanReadable = value; OnPropertyChanged("StorageThresholdHumanReadable"); }
    }

    public int StorageUsedPersent
    {
        get => _storageUsedPersent;
        set
        { _storageUsedPersent = value; OnPropertyChanged("StorageUsedPersent"); }
    }

    public string StorageUsedProgressColor
    {
        get => _storageUsedProgressColor;
        set
        { _storageUsedProgressColor = value; OnPropertyChanged("StorageUsedProgressColor"); }
    }

    public string StorageYUsedHumanReadable
    {
        get => _storageYUsedHumanReadable;
        set
        { _storageYUsedHumanReadable = value; OnPropertyChanged("StorageYUsedHumanReadable"); }
    }

    public string StorageYThresholdHumanReadable
    {
        get => _storageYThresholdHumanReadable;
        set
        { _storageYThresholdHumanReadable = value; OnPropertyChanged("StorageYThresholdHumanReadable"); }
    }

    public int StorageYUsedPersent
    {
        get => _storageYUsedPersent;
        set
        { _storageYUsedPersent = value; OnPropertyChanged("StorageYUsedPersent"); }
    }

    public string StorageYUsedProgressColor
    {
        get => _storageYUsedProgressColor;
        set
        { _storageYUsedProgressColor = value; OnPropertyChanged("StorageYUsedProgressColor"); }
    }

    public bool IsWarningRecharge
    {
        get => _isWarningRecharge;
        set
        { _isWarningRecharge = value; OnPropertyChanged("IsWarningRecharge"); }
    }

    public bool IsShowWarningLowBalance
    {
        get => _isShowWarningLowBalance;
        set
        { _isShowWarningLowBalance = value; OnPropertyChanged("IsShowWarningLowBalance"); }
    }

    public int ImageUsedPersent
    {
        get => _imageUsedPersent;
        set
        { _imageUsedPersent = value; OnPropertyChanged("ImageUsedPersent"); }
    }

    public string ImageUsedProgressColor
    {
        get => _imageUsedProgressColor;
        set
        { _imageUsedProgressColor = value; OnPropertyChanged("ImageUsedProgressColor"); }
    }

    public int ClassifyId
    {
        get { return _classifyId; }
        set { _classifyId = value; OnPropertyChanged("ClassifyId"); }
    }

    public string GenderShow
    {
        get => _genderShow;
        set
        { _genderShow = value; OnPropertyChanged("GenderShow"); }
    }

    public string BirthdayShow
    {
        get => _birthdayShow;
        set
        { _birthdayShow = value; OnPropertyChanged("BirthdayShow"); }
    }

    public string RegisterAtShow
    {
        get => _registerAtShow;
        set
        { _registerAtShow = value; OnPropertyChanged("RegisterAtShow"); }
    }

    public DateTime? ExpiredRequestDownload
    {
        get => _expiredRequestDownload;
        set
        { _expiredRequestDownload = value; OnPropertyChanged("ExpiredRequestDownload"); }
    }

    /// <summary>
    /// Builds a DTO from the entity; a null entity gives null. The initializer's setters run in
    /// order, so StorageUsed is processed while the threshold is still zero and gets its percent
    /// only once StorageThreshold is assigned. Likewise, the warning is first computed without the
    /// extra rental balance and settled when ExtraBalanceRental is set.
    /// </summary>
    public static UserInformationDto Map(UserInformationEntity result)
    {
        if (result == null)
        {
            return null;
        }
        // BirthdayShow shifts the birthday forward 7 hours before formatting, e.g. 2000-01-01
        // 20:00 shows as 01/02/2000. RegisterAtShow reads RegisterAt as milliseconds after
        // 1970-01-01, so 86,400,000 shows as 01/02/1970. In these formats the slash is replaced by
        // the current culture's date separator.
        return new UserInformationDto()
        {
            Username = result?.Username,
            Email = result?.Email,
            FullName = result?.FullName,
            Phone = result?.Phone,
            Gender = result?.Gender,
            GenderShow = result?.Gender.ToString(),
            Birthday = result.Birthday,
            BirthdayShow = result?.Birthday?.AddHours(7).ToString("MM/dd/yyyy"),
            AffiliateId = result.AffiliateId,
            IsPrime = result.IsPrime,
            ProfilePhoto = result.ProfilePhoto,
            Region = result.Region,
            CountryCode = result.CountryCode,
            RegisterAt = result.RegisterAt,
            RegisterAtShow = new DateTime(1970, 1, 1).AddMilliseconds(result.RegisterAt).ToString("MM/dd/yyyy"),
            StorageUsed = result.TotalStorage,
            StorageThreshold = result.StorageThreshold,
            StorageYUsed = result.TotalStorageY,
            StorageYThreshold = result.StorageYThreshold,
            TotalImage = result.TotalImage,
            ImageThreshold = result.ImageThreshold,
            Balance = result.Balance,
            BalanceStaking = result.BalanceStaking,
            ExtraBalanceRental = result.ExtraBalanceRental,
            TotalCashbackBalance = result.TotalCashbackBalance,
            MinAmountToPrimeUser = result.MinAmountToPrimeUser,
            IsAllowCopyZToC = result.IsAllowCopyZToC,
            ClassifyId = result.ClassifyId,
            Recharged = result.Recharged,
            RechargeCount = result.RechargeCount,
            IsShowWarningLowBalance = result.IsShowWarningLowBalance,
            TotalUsedEstimate = result.TotalUsedEstimate,
            ExpiredRequestDownload = result.ExpiredRequestDownload,
            NumberOfBill = result.NumberOfBill
        };
    }
    /// <summary>
    /// Unwraps the user already held by an Informations object and returns that same instance
    /// without building a new one; gives null when the wrapper or its User is null.
    /// </summary>
    public static UserInformationDto Map(Informations result)
    {
        if (result == null || result.User == null)
        {
            return null;
        }
        return result.User;
    }

    private void ProcessImageUsed()
    {
        if (ImageThreshold > 0)
        {
            // Integer division truncates: 37 images of a 200 threshold gives 18 percent, and
            // counts above the threshold give values over 100. With a zero threshold the previous
            // percent and color are kept.
            ImageUsedPersent = TotalImage * 100 / ImageThreshold;
            // Unlike storage, the image color is always the same brush name.
            ImageUsedProgressColor = "MainColorBrush";
        }
    }

    private void ProcessStorageHumanReadable()
    {
        // The readable strings are refreshed even when the threshold is zero.
        StorageUsedHumanReadable = ConvertByteToHumanReadable.Convert(StorageUsed);
        StorageThresholdHumanReadable = ConvertByteToHumanReadable.Convert(StorageThreshold);
        if (StorageThreshold > 0)
        {
            // Multiplying in long before dividing keeps precision, and the result truncates: 3 of
            // 4 GiB gives 75, which still maps to MediumBrush, while 76 maps to HighBrush.
            StorageUsedPersent = (int)((StorageUsed * 100) / StorageThreshold);
            // Bands: up to 50 is LowBrush, up to 75 is MediumBrush, and anything above is
            // HighBrush.
            if (StorageUsedPersent <= 50)
            {
                StorageUsedProgressColor = "LowBrush";
            }
            else if (StorageUsedPersent <= 75)
            {
                StorageUsedProgressColor = "MediumBrush";
            }
            else
            {
                StorageUsedProgressColor = "HighBrush";
            }
        }
    }

    private void ProcessStorageYHumanReadable()
    {
        // Mirrors the primary storage logic for the Y storage values, with the same bands and
        // truncation.
        StorageYUsedHumanReadable = ConvertByteToHumanReadable.Convert(StorageYUsed);
        StorageYThresholdHumanReadable = ConvertByteToHumanReadable.Convert(StorageYThreshold);
        if (StorageYThreshold > 0)
        {
            StorageYUsedPersent = (int)((StorageYUsed * 100) / StorageYThreshold);
            if (StorageYUsedPersent <= 50)
            {
                StorageYUsedProgressColor = "LowBrush";
            }
            else if (StorageYUsedPersent <= 75)
            {
                StorageYUsedProgressColor = "MediumBrush";
            }
            else
            {
                StorageYUsedProgressColor = "HighBrush";
            }
        }
    }

    /// <summary>
    /// Recognizes only jpeg, jpg and png base64 data URIs, stripping the prefix and decoding the
    /// rest. Malformed base64 throws inside the try, the exception goes to LogException, and
    /// ProfileImage keeps its previous value.
    /// </summary>
    private void ProcessProfilePhoto()
    {
        try
        {
            if (ProfilePhoto != null)
            {
                // The prefix checks are case-sensitive, so "data:image/PNG;base64," is not
                // decoded.
                if (ProfilePhoto.StartsWith("data:image/jpeg;base64,"))
                {
                    // Replace removes every occurrence of the prefix, not just the leading one.
                    ProfileImage = Base64StringToBitmap(ProfilePhoto.Replace("data:image/jpeg;base64,", ""));
                }
                else if (ProfilePhoto.StartsWith("data:image/jpg;base64,"))
                {
                    ProfileImage = Base64StringToBitmap(ProfilePhoto.Replace("data:image/jpg;base64,", ""));
                }
                else if (ProfilePhoto.StartsWith("data:image/png;base64,"))
                {
                    ProfileImage = Base64StringToBitmap(ProfilePhoto.Replace("data:image/png;base64,", ""));
                }
            }
        }
        catch (Exception ex)
        {
            LogException(ex);
        }
    }

    /// <summary>
    /// Returns the bytes from Convert.FromBase64String as they are; no image parsing happens here,
    /// and invalid input throws FormatException.
    /// </summary>
    private byte[] Base64StringToBitmap(string base64String)
    {
        var bytes = Convert.FromBase64String(base64String);

        return bytes;
    }
}
