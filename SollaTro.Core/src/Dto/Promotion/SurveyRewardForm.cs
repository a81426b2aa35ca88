/*
 * Coupon/voucher form carrying a survey submission: the coupon voucher id, a reference id, and the
 * answers as a JSON string. It has no validation attributes.
 */
using System.ComponentModel.DataAnnotations;
using SollaTro.Core.Attributes;
using SollaTro.Core.Dto.Rental;
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Extensions;

namespace SollaTro.Core.Dto.Promotion
{
    public class SurveyRewardForm : CouponVoucherBaseForm
    {
        public int CouponVoucherId { get; set; }   
        public int RefId { get; set; }   
        public string JsonAnswers { get; set; }   
        
        public SurveyRewardForm()
        {
        }        
    }
}
