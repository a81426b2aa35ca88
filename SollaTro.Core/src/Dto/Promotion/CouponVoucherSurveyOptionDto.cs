/*
 * A selectable survey option read from the question's JSON. Only Id and Label come from JSON, and
 * IsChecked is view state. Each set of IsChecked raises PropertyChanged, which the owning question
 * listens to for revalidation, and then invokes CheckedChanged. Both fire even when the value is
 * unchanged.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace SollaTro.Core.Dto.Promotion
{
    public class CouponVoucherSurveyOptionDto : INotifyPropertyChanged
    {
        private bool _isChecked;

        /// <summary>
        /// id của option được lưu trong DB coupon/voucher.ReferenceId
        /// </summary>
        [JsonProperty("Id")]
        public long Id { get; set; }

        /// <summary>
        /// string: Label hiển thị trên frontend
        /// </summary>
        [JsonProperty("Label")]
        public string Label { get; set; }

        [JsonIgnore]
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
                CheckedChanged?.Invoke();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public Action CheckedChanged { get; set; }
    }
}
