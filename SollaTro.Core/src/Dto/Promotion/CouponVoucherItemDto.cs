using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System;

namespace SollaTro.Core.Dto.Promotion
{
    /// <summary>
    /// One coupon or voucher row. Type, IsUsed and IsExpired re-announce the texts derived from
    /// them, and the other values are set once from JSON.
    /// </summary>
    public class CouponVoucherItemDto : ObservableObject
    {
        #region -- Field --
        private CouponVoucherType _type;
        private bool _isUsed;
        private bool _isExpired;

        #endregion

        #region -- Properties --

        // --- Dữ liệu gốc từ API (POST /voucher/paging) ---
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IssueId")]
        public string IssueId { get; set; }

        /// <summary>
        /// Mã code của coupon hoặc voucher
        /// </summary>
        [JsonProperty("Code")]
        public string Code { get; set; }

        /// <summary>
        /// Tên của coupon hoặc voucher
        /// </summary>
        [JsonProperty("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Mô tả tóm tắt
        /// </summary>
        [JsonProperty("Description")]
        public string Description { get; set; }

        /// <summary>
        /// "Coupon" hay "Voucher"
        /// </summary>
        [JsonProperty("SubTypeLabel")]
        public string SubTypeLabel { get; set; }

        /// <summary>
        /// Id của đối tượng
        /// </summary>
        [JsonProperty("ReferenceId")]
        public string ReferenceId { get; set; }

        /// <summary>
        /// Loại đối tượng tham chiếu: - 1 (Plugin) - 2 (Discount) - 3 (Currency) - 4 (PointChangeTemplate) - 6 (BillPromotion) - 7 (Survey) - 9 (Showcase) - 10 (ShowcaseYourAnimation) - 12 (OrderCount) - 13 (OrderAmount) - 14 (Membership)
        /// </summary>
        [JsonProperty("ReferenceType")]
        public ReferenceTypeEnum? ReferenceType { get; set; }

        /// <summary>
        /// Tham số bổ sung cho đối tượng tham chiếu, ví dụ tên option, số lượng, duration
        /// </summary>
        [JsonProperty("ReferenceParams")]
        public string ReferenceParams { get; set; }

        /// <summary>
        /// nullable decimal: Giá trị hoặc số tiền quy đổi của Coupon
        /// </summary>
        [JsonProperty("Price")]
        public decimal? Price { get; set; }

        /// <summary>
        /// Số tiền bonus khi thanh toán bill bằng Coupon
        /// </summary>
        [JsonProperty("BonusAmount")]
        public decimal BonusAmount { get; set; }

        /// <summary>
        /// Xác định BonusAmount là phần trăm (true) hay số tiền (false)
        /// </summary>
        [JsonProperty("BonusAsPercent")]
        public bool BonusAsPercent { get; set; }

        /// <summary>
        /// - NULL: multi-use - 1: chỉ dùng 1 lần - n > 0: số lần dùng tối đa
        /// </summary>
        [JsonProperty("UsageCountAllowed")]
        public int? UsageCountAllowed { get; set; }

        /// <summary>
        /// Thời hạn tính theo giây kể từ ngày IssueAt
        /// </summary>
        [JsonProperty("ValidityInSecs")]
        public long? ValidityInSecs { get; set; }

        /// <summary>
        /// Thời hạn tính theo giây còn lại sau khi trừ đi số giây tính từ ngày IssueAt đến ngày validate
        /// </summary>
        [JsonProperty("ValidityInSecsRemain")]
        public long? ValidityInSecsRemain { get; set; }

        /// <summary>
        /// CouponVoucherType: Coupon hoặc Voucher
        /// </summary>
        [JsonProperty("Type")]
        public CouponVoucherType Type
        {
            get => _type;
            set
            {
                // TypeText is derived from Type, so it is announced together with it.
                _type = value;
                OnPropertyChanged(nameof(Type));
                OnPropertyChanged(nameof(TypeText));
            }
        }

        /// <summary>
        /// Chữ "Coupon" hay "Voucher"
        /// </summary>
        public string TypeText => _type switch
        {
            CouponVoucherType.Coupon => "Coupon",
            CouponVoucherType.Voucher => "Voucher",
            _ => "--"
        };

        public bool IsVoucher => _type == CouponVoucherType.Voucher;

        /// <summary>
        /// Đã dùng hay chưa
        /// </summary>
        [JsonProperty("IsUsed")]
        public bool IsUsed
        {
            get => _isUsed;
            set
            {
                _isUsed = value;
                OnPropertyChanged(nameof(IsUsed));
                // IsDisabled and StatusText derive from this flag and must be announced with it.
                OnPropertyChanged(nameof(IsDisabled));
                OnPropertyChanged(nameof(StatusText));
            }
        }

        /// <summary>
        /// Đã hết hạn hay chưa
        /// </summary>
        [JsonProperty("IsExpired")]
        public bool IsExpired
        {
            // Expired wins over used in StatusText, so an item that is both used and expired shows
            // Expired.
            get => _isExpired;
            set
            {
                _isExpired = value;
                OnPropertyChanged(nameof(IsExpired));
                OnPropertyChanged(nameof(IsDisabled));
                OnPropertyChanged(nameof(StatusText));
            }
        }

        /// <summary>
        /// Đã sử dụng hoặc đã hết hạn hay không
        /// </summary>
        public bool IsDisabled => _isExpired || _isUsed;

        /// <summary>
        /// Trạng thái gồm: - Available (còn có thể dùng) - Expired (đã hết hạn) - Used (đã dùng)
        /// </summary>
        public string StatusText => _isExpired ? "Expired" : _isUsed ? "Used" : "Available";

        // --- Computed ---

        // Hiển thị giá trị BonusAmount theo percent hay amount
        public string BonusUnit => BonusAsPercent ? "%" : "iRp";

        /// <summary>
        /// Null means unlimited and 1 means single use. Any other count is shown as is, e.g. 5
        /// gives '5 times'.
        /// </summary>
        public string UsageText => UsageCountAllowed == null ? "Multi-use" : UsageCountAllowed == 1 ? "Single-use only" : $"{UsageCountAllowed} times";

        /// <summary>
        /// Shows only the largest whole unit, truncated. 90000 seconds is 1.04 days and shows '1
        /// day', and 5400 seconds shows '1 hour'. The plural s starts at 2 units.
        /// </summary>
        public string ValidityText
        {
            get
            {
                if (ValidityInSecs == null)
                    return "--";

                var span = TimeSpan.FromSeconds(ValidityInSecs.Value);
                if (span.TotalDays >= 1)
                    return $"{(int)span.TotalDays} day{(span.TotalDays >= 2 ? "s" : "")}";
                if (span.TotalHours >= 1)
                    return $"{(int)span.TotalHours} hour{(span.TotalHours >= 2 ? "s" : "")}";
                if (span.TotalMinutes >= 1)
                    return $"{(int)span.TotalMinutes} minute{(span.TotalMinutes >= 2 ? "s" : "")}";
                return $"{(int)span.TotalSeconds} second{(span.TotalSeconds >= 2 ? "s" : "")}";
            }
        }

        /// <summary>
        /// Remaining time on an owned item. A null remainder shows '--' even when the item is
        /// expired, because that check comes first.
        /// </summary>
        public string MyValidityText
        {
            get
            {
                if (ValidityInSecsRemain == null)
                    return "--";
                if (IsExpired)
                    return "Expired";

                // Unlike ValidityText this stops at minutes. Remainders under an hour show whole
                // minutes truncated, e.g. 150 seconds gives '2 minutes'.
                var span = TimeSpan.FromSeconds(ValidityInSecsRemain.Value);
                if (span.TotalDays >= 1)
                    return $"{(int)span.TotalDays} day{(span.TotalDays >= 2 ? "s" : "")}";
                if (span.TotalHours >= 1)
                    return $"{(int)span.TotalHours} hour{(span.TotalHours >= 2 ? "s" : "")}";
                return $"{(int)span.TotalMinutes} minute{(span.TotalMinutes >= 2 ? "s" : "")}";
            }
        }
        #endregion
    }
}
