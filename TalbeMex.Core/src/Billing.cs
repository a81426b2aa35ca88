/*
 * Defines a mutable billing entry for one user's machine usage, holding the usage window, uptime,
 * charges, balances, package details and billing contact fields, with no logic of its own.
 */
namespace TalbeMex.Core;

public sealed class Billing
{
    public string Id { get; set; } = string.Empty;

    public string UserId { get; set; } = string.Empty;

    public int MachineId { get; set; }

    public DateTimeOffset StartedAt { get; set; }

    public DateTimeOffset EndedAt { get; set; }

    /// <summary>
    /// Stored next to StartedAt and EndedAt, but nothing in this class computes it from them or
    /// checks that they agree.
    /// </summary>
    public long UpTimeSeconds { get; set; }

    public decimal AmountCharged { get; set; }

    /// <summary>
    /// Nullable like Account.Balance and Account.ExtraBalance, so an entry can be stored without a
    /// balance value.
    /// </summary>
    public decimal? Balance { get; set; }

    public decimal? ExtraBalance { get; set; }

    public decimal BonusPointCharged { get; set; }

    public decimal Price { get; set; }

    public DateTimeOffset TransactedAt { get; set; }

    public string? Code { get; set; }

    public string? MachineInfo { get; set; }

    public string? MachineName { get; set; }

    public string? UserName { get; set; }

    public bool FixedRental { get; set; }

    public bool ContinueRunning { get; set; }

    public int Period { get; set; }

    public string? FixedRentalDetails { get; set; }

    public string? BillingName { get; set; }

    public string? BillingAddress { get; set; }

    public string? BillingPhone { get; set; }

    public string? BillingTaxCode { get; set; }

    public string? CurrentStaff { get; set; }

    public string? PackageId { get; set; }

    public string? PackageName { get; set; }

    public string? PackageDescription { get; set; }

    public int ServiceType { get; set; }
}
