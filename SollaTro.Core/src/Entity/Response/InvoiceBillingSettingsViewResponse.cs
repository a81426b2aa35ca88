/*
 * Response wrapping the invoice billing settings entity in Data.
 */
using SollaTro.Core.Entity.Settings;

namespace SollaTro.Core.Entity.Response;

public class InvoiceBillingSettingsViewResponse : BaseResponse
{
    public InvoiceBillingSettingsEntity Data { get; set; }
}
