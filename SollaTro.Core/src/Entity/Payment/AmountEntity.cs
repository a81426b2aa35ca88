/*
 * Represents one top-up tier with its bonus percentages and builds the display labels for it. Two
 * percentages compete, Percent and CurrentPercent, and the larger one wins. A gateway bonus, set
 * separately, can be added on top. Setting that bonus raises change notifications for both derived
 * labels so that a bound view re-reads them.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SollaTro.Core.Enums.Rental;

namespace SollaTro.Core.Entity.Payment
{
    public class AmountEntity : INotifyPropertyChanged
    {
        private double _gatewayBonusPercent;

        public event PropertyChangedEventHandler PropertyChanged;

        public int? Id { get; set; }

        public double? AmountFrom { get; set; }

        public double? AmountTo { get; set; }

        public double? Percent { get; set; } = 0;

        //% tối thiểu
        public double? CurrentPercent { get; set; } = 0;

        public Platform? Platform { get; set; }
        public bool IsShow { get; set; }

        public string AmountFromShow => $"${AmountFrom}";

        /// <summary>
        /// Only this property raises notifications; assigning Percent or CurrentPercent raises
        /// none, so bound labels are not re-read after those changes.
        /// </summary>
        public double GatewayBonusPercent
        {
            get => _gatewayBonusPercent;
            set
            {
                if (_gatewayBonusPercent == value) return;
                _gatewayBonusPercent = value;
                OnPropertyChanged(nameof(PersentShow));
                OnPropertyChanged(nameof(StruckPercentShow));
            }
        }

        public string PersentShow
        {
            get
            {
                var user = Percent ?? 0;
                var base_ = CurrentPercent ?? 0;
                var highVoucher = base_ > user ? base_ : user;
                var gatewayBonus = GatewayBonusPercent;
                // The gateway bonus is dropped when a positive CurrentPercent exists and the
                // larger percentage is no more than the bonus. E.g. Percent 5, CurrentPercent 3
                // and gateway 5 give 5 <= 5, so the label reads +5% rather than +10%.
                if (gatewayBonus > 0 && base_ > 0 && highVoucher <= gatewayBonus)
                    gatewayBonus = 0;
                var combined = highVoucher + gatewayBonus;
                // A total of zero or less returns null, so a bound view gets no text to show.
                return combined <= 0 ? null : Plus(combined);
            }
        }

        public string StruckPercentShow
        {
            get
            {
                var user = Percent ?? 0;
                var base_ = CurrentPercent ?? 0;
                // A struck-through label appears only when CurrentPercent beats a positive
                // Percent. It shows the Percent being replaced, plus the gateway bonus. E.g.
                // Percent 5, CurrentPercent 10 and gateway 2 give +7%.
                if (base_ <= user || user <= 0)
                    return null;

                return Plus(user + GatewayBonusPercent);
            }
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private static string Plus(double? value) =>
            "+" + value?.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "%";

        /// <summary>
        /// Số tiền được tặng
        /// </summary>
        public double? BonusShow
        {
            get
            {
                // A comparison with a null side is false, so a null percentage falls through to
                // the Percent branch. AmountFrom must be set, or .Value throws. E.g. AmountFrom
                // 100, Percent 5 and CurrentPercent 10 give 10. The gateway bonus is not included
                // here.
                if (CurrentPercent > Percent)
                {
                    return AmountFrom.Value * CurrentPercent / 100; //Ngoại lệ
                }
                else
                {
                    return AmountFrom.Value * Percent / 100;
                }
            }
        }
    }
}
