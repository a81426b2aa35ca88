namespace TalbeMex.Core;

/// <summary>Latest balance row for a user (identity key is <c>UserId</c>; history is external).</summary>
/// <remarks>Maps to SQL table <c>dbo.UsersWallet</c>, schema in <c>columns_structure_last/wallet_feature_migration.sql</c>.</remarks>
public sealed class Wallet : IAuditable
{
    /// <summary>Surrogate key in SQL (<c>Guid PK</c>).</summary>
    public string Id { get; set; } = string.Empty;

    /// <summary>ASP.NET Identity user id (<c>AspNetUsers.Id</c>; web sign-in).</summary>
    public string UserId { get; set; } = string.Empty;

    /// <summary>
    /// Balance and ExtraBalance are held separately. Decimal keeps money free of binary rounding.
    /// </summary>
    public decimal Balance { get; set; }
    public decimal ExtraBalance { get; set; }
    public DateTimeOffset WarningTime { get; set; }
    public int LowBalanceWarningStatus { get; set; }

    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}
