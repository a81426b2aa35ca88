/*
 * Response whose Data is one decimal total.
 */
namespace SollaTro.Core.Entity.Response.Creditback;

public class CreditbackTotalPointBackResponse : BaseResponse
{
    public decimal Data { get; set; }
}
