/*
 * Response carrying payment bounds as decimal Minimum and Maximum plus a Deleted flag; nothing
 * here checks that Minimum does not exceed Maximum.
 */
namespace SollaTro.Core.Entity.Response
{
    public class GetPaymentConditionalResponse : BaseResponse
    {
        public GetPaymentConditionalResponseData Data { get; set; }
    }
    public class GetPaymentConditionalResponseData
    {
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }
        public bool Deleted { get; set; }
    }
}
