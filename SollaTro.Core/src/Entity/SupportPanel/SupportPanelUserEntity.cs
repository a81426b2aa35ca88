/*
 * Support panel view of one user account: profile, storage and image usage against thresholds,
 * balances, app and network state, and a home directory. Computed getters turn these into display
 * values: Z and Y paths under Homedir, an app name with its version, a PRIME, PAID or NEW label,
 * and storage usage percentages.
 */
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Enums.User;

namespace SollaTro.Core.Entity.SupportPanel;

public class SupportPanelUserEntity : AuditData
{
    public string UserId { get; set; }
    public string Username { get; set; }
    public string Email { get; set; }
    public string FullName { get; set; }
    public string Phone { get; set; }
    public UserGender? Gender { get; set; }
    public string GenderShow { get; set; }
    public string AffiliateId { get; set; }
    public DateTime? Birthday { get; set; }
    public DateTime? RegisterAt { get; set; }
    public DateTime? LastSyncAt { get; set; }
    public bool IsPrime { get; set; }
    public bool IsInternational { get; set; }
    public string Region { get; set; }
    public string ProfilePhoto { get; set; }
    public long TotalStorage { get; set; }
    public long StorageThreshold { get; set; }
    public long TotalStorageY { get; set; }
    public long StorageYThreshold { get; set; }
    public int TotalImage { get; set; }
    public int ImageThreshold { get; set; }
    public UserStatus Status { get; set; }
    public double Balance { get; set; }
    public double ExtraBalance { get; set; }
    public double Recharged { get; set; }
    public int RechargeCount { get; set; }
    public bool IsAllowCopyZToC { get; set; }
    public int ClassifyId { get; set; }
    public string AppVersion { get; set; }
    public bool IsOnlineApp { get; set; }
    public NetworkType TypeNetwork { get; set; }
    public int JobSyncRemain { get; set; }
    public DateTime? LongSyncJobAt { get; set; }
    public string Homedir { get; set; }
    public string PathZ => Homedir + @"\5.HomeDir$\" + Username;
    public string PathY => Homedir + @"\6.Output$\" + Username;

    public string GetAppDetailsText
    {
        get
        {
            // The result stays empty when AppVersion is null or empty, so neither a name nor
            // parentheses appear.
            string result = string.Empty;
            if (!string.IsNullOrEmpty(AppVersion))
            {
                // Major version picks the app name: "3." maps to sollaTro, "2." and "1." to the
                // older names; any other prefix leaves the name empty.
                if (AppVersion.StartsWith("3.") == true)
                {
                    result += "sollaTro";
                }
                else if (AppVersion.StartsWith("2.") == true)
                {
                    result += "talbeMex Drive";
                }
                else if (AppVersion.StartsWith("1.") == true)
                {
                    result += "Dorvonex Sync";
                }
                // For example, "3.1.2" yields "sollaTro (3.1.2)". A version with no known prefix
                // still gets the parenthesised version appended after the empty name.
                if (!string.IsNullOrEmpty(AppVersion))
                {
                    result = result + " (" + AppVersion + ")";
                }
            }
            return result;
        }
    }
    public string GetTypeUserText
    {
        get
        {
            // IsPrime is checked first, so a prime user who has also recharged shows PRIME rather
            // than PAID.
            if (IsPrime == true)
            {
                return "PRIME";
            }
            // A zero or negative Recharged falls through to NEW, and RechargeCount plays no part
            // in the label.
            if (Recharged > 0)
            {
                return "PAID";
            }
            return "NEW";
        }
    }
    /// <summary>
    /// Multiplying by 100.0 makes the division floating point, so 1 of 3 gives 33.33 rather than 0.
    /// A zero threshold yields Infinity, or NaN when usage is also zero, instead of throwing.
    /// </summary>
    public double GetPercentZ => Math.Round((this.TotalStorage * 100.0) / this.StorageThreshold, 2);
    public double GetPercentY => Math.Round((this.TotalStorageY * 100.0) / this.StorageYThreshold, 2);
}
