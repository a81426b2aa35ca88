/*
 * Billing details for an export, keyed by Code. The phone and tax code are optional.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Enums.Rental;

namespace SollaTro.Core.Entity.Requests;

public class EditInfoExportRequest : BaseRequest
{
    public string Code { get; set; }
    public string BillingName { get; set; }
    public string BillingAddress { get; set; }
    public string? BillingPhone { get; set; }
    public string? BillingTaxCode { get; set; }
}
