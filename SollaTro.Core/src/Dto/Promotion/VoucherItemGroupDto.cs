/*
 * Holds a list of coupon or voucher items with one bonus amount and unit. FirstIssueId is null
 * when Items is null or empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace SollaTro.Core.Dto.Promotion
{
    public class VoucherItemGroupDto : ObservableObject
    {
        public decimal BonusAmount { get; set; }
        public bool BonusAsPercent { get; set; }
        public List<string> ItemIds { get; set; }
        public List<CouponVoucherItemDto> Items { get; set; }
        public int Count { get; set; }
        public string FirstIssueId => Items?.FirstOrDefault()?.IssueId;
    }
}
