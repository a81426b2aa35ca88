/*
 * Request naming one invoice by a string Id, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class DownloadInvoiceRequest : BaseRequest
{
    public string Id { get; set; }
}
