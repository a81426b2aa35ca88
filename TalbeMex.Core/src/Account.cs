/*
 * Models a user account as a mutable entity that implements IAuditable, holding identity, status,
 * wallet, storage and audit fields. ToSummary projects it into a UserSummary, IncludeWalletInfo
 * copies balances from a Wallet, and the static CreateAffiliateId derives an affiliate id from a
 * user id alone.
 */
namespace TalbeMex.Core;

public sealed class Account : IAuditable
{
    public string Id { get; set; } = string.Empty;

    public string UserName { get; set; } = string.Empty;

    public int UserCode { get; set; }

    public UserLevel Level { get; set; }

    public UserStatus Status { get; set; }

    public CustomerKind CustomerKind { get; set; }

    public int PartnerId { get; set; }

    public bool International { get; set; }

    /// <summary>
    /// Defaults to en-US on a newly constructed instance.
    /// </summary>
    public string Language { get; set; } = "en-US";

    public string? AffiliateId { get; set; }

    public string? Email { get; set; }

    public string? FullName { get; set; }

    public string? Role { get; set; }

    public int MachineCount { get; set; }

    /// <summary>
    /// Stays null unless it is set directly or filled by IncludeWalletInfo.
    /// </summary>
    public decimal? Balance { get; set; }

    public decimal? ExtraBalance { get; set; }

    public string? HomeDirectory { get; set; }

    public bool FolderUserCreated { get; set; }

    public bool DomainAccountCreated { get; set; }

    public bool IsPrime { get; set; }

    public bool Deleted { get; set; }

    public string? StorageServer { get; set; }

    public string? TimeZone { get; set; }

    public string? DomainTarget { get; set; }

    public int AppSyncVersionCode { get; set; }

    public bool EmailContactSynced { get; set; }

    public DateTimeOffset CreatedAt { get; set; }

    public string? CreatedBy { get; set; }

    public DateTimeOffset LastModifiedAt { get; set; }

    public string? LastModifiedBy { get; set; }

    public string? Phone { get; set; }

    public string? Source { get; set; }

    public string? CountryCode { get; set; }

    public string? AppCode { get; set; }

    public string? PasswordRemote { get; set; }

    public string? PartnerUserId { get; set; }

    public long? CreatedAtUnixMs { get; set; }

    public long? UpdatedAtUnixMs { get; set; }

    public bool EmailVerified { get; set; }

    public bool IsPaid { get; set; }

    public bool IsNeedUpdatePassword { get; set; }

    public bool IsSendMail { get; set; }

    public UserSummary ToSummary() => new(Id, UserName, Email, Status, Role);

    public void IncludeWalletInfo(Wallet? wallet)
    {
        // A null wallet returns early and leaves any earlier Balance and ExtraBalance in place
        // rather than clearing them.
        if (wallet is null) return;
        Balance = wallet.Balance;
        ExtraBalance = wallet.ExtraBalance;
    }

    public static string CreateAffiliateId(string userId)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(userId);
        // Keeps the last non-empty dash-separated segment, so "u-12-ab" gives "ab", "ab-" gives
        // "ab", and an id with no dash comes back whole; null, empty or whitespace input has
        // already thrown.
        var parts = userId.Split('-', StringSplitOptions.RemoveEmptyEntries);
        // Only an id made entirely of dashes, such as "---", leaves no parts and is returned
        // unchanged.
        return parts.Length == 0 ? userId : parts[^1];
    }
}
