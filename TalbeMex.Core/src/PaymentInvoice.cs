/*
 * Holds one payment invoice as a mutable object whose identifiers start as empty strings and whose
 * optional gateway and timing details may stay null.
 */
namespace TalbeMex.Core;

/// <summary>
/// A payment invoice as the domain sees it (see <see cref="PaymentInvoiceRecord.ToInvoice"/>).
/// </summary>
public sealed class PaymentInvoice
{
    public string Id { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
    public decimal AmountToPay { get; set; }
    public decimal TalbemexPoint { get; set; }
    public decimal CreditPoint { get; set; }
    /// <summary>
    /// Left unset, this is Pending, the enum's zero value.
    /// </summary>
    public PaymentInvoiceStatus Status { get; set; }
    public string? TransCode { get; set; }
    public string? ProviderCode { get; set; }
    /// <summary>
    /// Left unset, this is Unknown, which is zero.
    /// </summary>
    public PaymentMethod PaymentMethod { get; set; }
    public string? GatewayReference { get; set; }
    public string? InstrumentType { get; set; }
    public DateTimeOffset? CreatedAt { get; set; }
}
