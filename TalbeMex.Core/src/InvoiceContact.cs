/*
 * Holds invoice contact details and writes them onto a Billing via CopyOnto, trimming each value
 * and capping its length through Clip.
 */
namespace TalbeMex.Core;

public sealed class InvoiceContact
{
    public string? Name { get; set; }
    public string? Address { get; set; }
    public string? Phone { get; set; }
    public string? TaxCode { get; set; }
    public string? StaffCare { get; set; }

    /// <summary>
    /// StaffCare is left out, so a contact with only a staff value still counts as empty.
    /// </summary>
    public bool IsEmpty => string.IsNullOrWhiteSpace(Name)
                           && string.IsNullOrWhiteSpace(Address)
                           && string.IsNullOrWhiteSpace(Phone)
                           && string.IsNullOrWhiteSpace(TaxCode);

    public void CopyOnto(Billing billing)
    {
        ArgumentNullException.ThrowIfNull(billing);
        billing.BillingName = Clip(Name, 100);
        billing.BillingAddress = Clip(Address, 500);
        billing.BillingPhone = Clip(Phone, 20);
        billing.BillingTaxCode = Clip(TaxCode, 50);
        billing.CurrentStaff = Clip(StaffCare, 100);
    }

    /// <summary>
    /// Whitespace-only or null gives null; otherwise the trimmed text, cut to max, so a
    /// 120-character name with max 100 keeps its first 100 characters.
    /// </summary>
    private static string? Clip(string? value, int max)
    {
        if (string.IsNullOrWhiteSpace(value)) return null;
        var trimmed = value.Trim();
        return trimmed.Length <= max ? trimmed : trimmed[..max];
    }
}
