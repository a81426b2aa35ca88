namespace TalbeMex.Core;

/// <summary>
/// Payment state of an invoice; Pending is zero and the fallback for an unknown stored number.
/// </summary>
public enum PaymentInvoiceStatus
{
    Pending = 0,
    Paid,
    Failed,
    Cancelled,
    Refunded,
}
