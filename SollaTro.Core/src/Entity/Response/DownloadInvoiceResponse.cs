/*
 * Invoice download response that carries its payload as a single string in Data.
 */
namespace SollaTro.Core.Entity.Response
{
    public class DownloadInvoiceResponse : BaseResponse
    {
        public string Data { get; set; }
    }
}
