/*
 * Survey reward request: a reference id and answers as a JSON string.
 */
namespace SollaTro.Core.Entity.Requests.Promotion
{
    public class SurveyRewardRequest : CouponVoucherRequestBase
    {
        public int RefId { get; set; }
        public string JsonAnswers { get; set; }
    }
}
