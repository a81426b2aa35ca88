using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace SollaTro.Core.Dto.Promotion
{
    public class PromotionInfoDto
    {
        public string InternalCode { get; set; }
        public string Description { get; set; }
        public string FullDescription { get; set; }

        public DateTime? StartAt { get; set; }
        public DateTime? EndAt { get; set; }

        public string ImageUrl { get; set; }
        public Stream ImageStream { get; set; }
        public string CondsJson { get; set; }
        /// <summary>
        /// Parsed again on every read, so each read returns a new collection. Returns null when
        /// CondsJson is empty or cannot be parsed, and never throws.
        /// </summary>
        public ObservableCollection<PromotionCondItem> CondItems
        {
            get
            {
                try
                {
                    return string.IsNullOrEmpty(CondsJson) ? null : new ObservableCollection<PromotionCondItem>(JsonConvert.DeserializeObject<IEnumerable<PromotionCondItem>>(CondsJson));
                }
                catch (Exception) { }
                return null;
            }
        }
    }

    public class PromotionCondItem
    {
        /// <summary>
        /// decimal: giá trị % của discount
        /// </summary>
        [JsonProperty("PercentDiscount")]
        public decimal PercentDiscount { get; set; }

        /// <summary>
        /// Nullable decimal: Số tiền Order tối thiểu để được giảm giá
        /// </summary>
        [JsonProperty("ApplyFromAmount")]
        public decimal? ApplyFromAmount { get; set; }

        /// <summary>
        /// Nullable decimal: Số tiền Order tối đa được giảm giá
        /// </summary>
        [JsonProperty("ApplyToAmount")]
        public decimal? ApplyToAmount { get; set; }

        /// <summary>
        /// Tên phương thức thanh toán được giảm giá
        /// </summary>
        [JsonProperty("PaymentMethodName")]
        public string PaymentMethodName { get; set; }
    }

    /// <summary>
    /// Popup image entry. Unlike PromotionInfoDto, StartAt here cannot be null while EndAt still
    /// can.
    /// </summary>
    public class PromotionPopupImageInfo
    {
        public int Id { get; set; }
        public string InternalCode { get; set; }
        public string Description { get; set; }
        public string FullDescription { get; set; }

        public DateTime StartAt { get; set; }
        public DateTime? EndAt { get; set; }

        public bool IsDefault { get; set; }

        public string ImageUrl { get; set; }
    }
}
