/*
 * A mutable ledger row that records one money transaction for a user: its status and type, a main
 * and an extra amount, the balance after each, and billing details copied onto the row. Decimal is
 * used for every money field, so arithmetic on these values avoids binary rounding.
 */
namespace TalbeMex.Core;

public sealed class LedgerEntry
{
    public string TransactionId { get; set; } = string.Empty;
    public string? Code { get; set; }
    public string UserId { get; set; } = string.Empty;
    public string? PaymentInvoiceId { get; set; }
    public int Type { get; set; }
    public TransactionStatus Status { get; set; }
    public decimal Amount { get; set; }
    public decimal ExtraAmount { get; set; }
    public decimal BalanceAfter { get; set; }
    public decimal ExtraBalanceAfter { get; set; }
    public int PaymentMethodId { get; set; }
    public string? Detail { get; set; }
    public string? BillingName { get; set; }
    public string? BillingAddress { get; set; }
    public string? BillingPhone { get; set; }
    public string? BillingTaxCode { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
}
