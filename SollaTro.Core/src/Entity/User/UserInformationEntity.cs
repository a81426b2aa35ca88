/*
 * Holds the signed-in user's profile: identity and contact fields, region, registration time,
 * storage and image usage against their thresholds, balances, recharge totals and display flags.
 */
using SollaTro.Core.Enums.User;
using Newtonsoft.Json;
using System;

namespace SollaTro.Core.Entity.User
{
    /// <summary>
    /// The signed-in user's profile, as EncryptionHelper.MapUserProfile writes it; the JsonProperty
    /// names are the ones that mapping uses where they differ from the property.
    /// </summary>
    public class UserInformationEntity
    {
        public string Username { set; get; }
        public string Email { set; get; }
        public string FullName { set; get; }
        public string Phone { set; get; }
        public UserGender? Gender { set; get; }
        /// <summary>
        /// Birthday and Gender are nullable, so a profile without them deserializes to null rather
        /// than to a default value.
        /// </summary>
        public DateTime? Birthday { set; get; }
        public string AffiliateId { set; get; }
        public bool IsPrime { set; get; }
        [JsonProperty("avatar")]
        public string ProfilePhoto { set; get; }
        public string Region { set; get; }
        public string CountryCode { set; get; }
        /// <summary>
        /// Milliseconds since the Unix epoch.
        /// </summary>
        public long RegisterAt { set; get; }
        /// <summary>
        /// Each usage count pairs with a threshold: TotalStorage with StorageThreshold,
        /// TotalStorageY with StorageYThreshold, and TotalImage with ImageThreshold.
        /// </summary>
        public long TotalStorage { set; get; }
        public long StorageThreshold { set; get; }
        public long TotalStorageY { set; get; }
        [JsonProperty("storageThresholdY")]
        public long StorageYThreshold { set; get; }
        /// <summary>
        /// TotalImage is filled from the "totalMachineUsed" key, so it holds that count whatever
        /// its name suggests.
        /// </summary>
        [JsonProperty("totalMachineUsed")]
        public int TotalImage { set; get; }
        public int ImageThreshold { set; get; }
        [JsonProperty("totalBalance")]
        public double Balance { set; get; }
        public double BalanceStaking { set; get; }
        [JsonProperty("totalExtraBalance")]
        public double ExtraBalanceRental { set; get; }
        public double TotalCashbackBalance { set; get; }
        /// <summary>
        /// MinAmountToPrimeUser is decimal while the balance fields are double, so comparing them
        /// needs an explicit conversion.
        /// </summary>
        public decimal MinAmountToPrimeUser { set; get; }
        public bool IsAllowCopyZToC { set; get; }
        public int ClassifyId { set; get; }
        [JsonProperty("totalRecharged")]
        public double Recharged { set; get; }
        [JsonProperty("totalRechargeCount")]
        public int RechargeCount { set; get; }
        public bool IsShowWarningLowBalance { set; get; }
        public double TotalUsedEstimate { set; get; }
        public DateTime? ExpiredRequestDownload { set; get; }
        public int? NumberOfBill { set; get; }
    }
}
