/*
 * Invoice billing details: a CustomerType plus two parallel sets of name, address, phone and tax
 * code, one personal and one business.
 */
using SollaTro.Core.Enums.User;

namespace SollaTro.Core.Entity.Settings;

public class InvoiceBillingSettingsEntity
{
    public CustomerType CustomerType { get; set; }
    public string PersonalName { get; set; }
    public string PersonalAddress { get; set; }
    public string PersonalPhone { get; set; }
    public string PersonalTaxCode { get; set; }
    public string BusinessName { get; set; }
    public string BusinessAddress { get; set; }
    public string BusinessPhone { get; set; }
    public string BusinessTaxCode { get; set; }
}
