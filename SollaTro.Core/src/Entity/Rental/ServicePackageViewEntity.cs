/*
 * View model for one rentable package card. Raw block prices per period (hour, three and six
 * hours, day, week, month) come in as data, and computed properties turn them into hourly
 * equivalents, saving percentages, labels, colours and the price for the chosen rental type.
 * HourlyFromBlock turns each block price into an hourly rate, and SavePercent compares that rate
 * with PriceHour; missing or zero inputs give null rather than zero. StructuredName and
 * DetailGraphic are split into parts for the short names and card types.
 */
using SollaTro.Core.Enums.Rental;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaTro.Core.Entity.Rental
{
    public class ServicePackageViewEntity
    {
        public string Id { get; set; }
        public int ServiceType { get; set; }

        public bool Deleted { get; set; }

        public int Ordered { get; set; }
        public string Name { get; set; }

        public string StructuredName { get; set; }
        public int NumberCard { get; set; }

        public string DetailGraphic { get; set; }

        public string DetailCpu { get; set; }

        public string DetailMemory { get; set; }

        public string DetailStorage { get; set; }

        public string DetailSupport { get; set; }

        public string Microarchitecture { get; set; }

        public string Description { get; set; }

        public bool Nvlink { get; set; }

        public bool NvlinkAvailable { get; set; }

        public string SupportSoftware { get; set; }
        public bool EnabledWindows { get; set; }
        public bool EnabledUbuntu { get; set; }

        public double? PriceHour { get; set; }
        public double? PriceHourOriginal { get; set; }
        public double? PriceDay { get; set; }
        public double? PriceWeek { get; set; }
        public double? PriceMonth { get; set; }
        public double? PriceSixHour { get; set; }
        public double? PriceThreeHour { get; set; }
        public bool RentByHour { get; set; }

        public double? MinimumCreate { get; set; }
        public double? MinimumBoot { get; set; }

        public bool IsChoosedPackage { get; set; }

        public RentalType RentalType { get; set; }
        public Period FixedRentalBlockType { get; set; }

        /// <summary>
        /// Hourly equivalent of each block price, e.g. PriceDay 36 over 24 hours gives 1.5; a
        /// missing or zero block price gives null.
        /// </summary>
        public double? GetPriceThreeHourPromotion => HourlyFromBlock(PriceThreeHour, 3);
        public double? GetPriceSixHourPromotion => HourlyFromBlock(PriceSixHour, 6);
        public double? GetPriceDayPromotion => HourlyFromBlock(PriceDay, 24);
        public double? GetPriceWeekPromotion => HourlyFromBlock(PriceWeek, 168);

        /// <summary>giờ tối thiểu, eg MinimumBoot=30$, PriceHour=1.82$ nhan spot := 16.48</summary>
        public double GetMinimumHourBoot
        {
            get
            {
                // A null or zero value on either side gives 0 hours; otherwise MinimumBoot is
                // divided by PriceHour and rounded to two places, e.g. 30 / 2 = 15.
                if (MinimumBoot == null || MinimumBoot == 0 || PriceHour == null || PriceHour == 0)
                    return 0;
                return Math.Round(MinimumBoot.Value / PriceHour.Value, 2);
            }
        }

        /// <summary>
        /// Percent saved against PriceHour, e.g. PriceHour 2 with a day rate of 1.5 gives round(0.5
        /// * 100 / 2) = 25.
        /// </summary>
        public double? GetSaveThreeHourPromotion => SavePercent(PriceHour, GetPriceThreeHourPromotion);
        public double? GetSaveSixHourPromotion => SavePercent(PriceHour, GetPriceSixHourPromotion);
        public double? GetSaveDayPromotion => SavePercent(PriceHour, GetPriceDayPromotion);
        public double? GetSaveWeekPromotion => SavePercent(PriceHour, GetPriceWeekPromotion);

        /// <summary>
        /// Takes the part before the first '|', e.g. "X|Y" gives X here and Y from GetShortName.
        /// Text without '|' is returned whole, and a blank StructuredName falls back to Name, or
        /// empty text if Name is null.
        /// </summary>
        public string GetShortNameType =>
            string.IsNullOrWhiteSpace(StructuredName)
                ? Name ?? string.Empty
                : StructuredName.Split('|')[0];

        public string GetShortName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(StructuredName)) return string.Empty;
                var parts = StructuredName.Split('|');
                // When there is no second part, this returns empty text rather than throwing.
                return parts.Length > 1 ? parts[1] : string.Empty;
            }
        }

        public List<string> GetListSupportSoftware
        {
            get
            {
                try
                {
                    // Items are not trimmed, so "a, b" yields "a" and " b".
                    return !string.IsNullOrEmpty(SupportSoftware)
                        ? SupportSoftware.Split(',').ToList()
                        : new List<string>();
                }
                catch (Exception)
                {
                    return new List<string>();
                }
            }
        }

        /// <summary>The weekly plan's saving against the hourly price, shown on the package card.</summary>
        public bool IsShowSaveOff => GetSaveWeekPromotion > 0;

        /// <summary>
        /// Rounded to a whole percent; a null saving formats as "%" alone.
        /// </summary>
        public string SaveOffFormat => $"{GetSaveWeekPromotion:0}%";

        public string GetGpuInfo => $"{NumberCard} x {DetailGraphic}";

        private static double? HourlyFromBlock(double? blockPrice, double hours)
        {
            if (blockPrice == null || blockPrice == 0 || hours <= 0)
                return null;
            // Rounds to two decimals, e.g. PriceWeek 200 / 168 = 1.19.
            return Math.Round(blockPrice.Value / hours, 2);
        }

        private static double? SavePercent(double? hourPrice, double? promoHourly)
        {
            if (hourPrice == null || hourPrice == 0 || promoHourly == null) return null;
            // Math.Round uses banker's rounding, so 12.5 becomes 12. A promotional rate above the
            // hourly price gives a negative saving, e.g. PriceHour 2 against 2.5 gives -25.
            return Math.Round(((hourPrice.Value - promoHourly.Value) * 100) / hourPrice.Value, 0);
        }

        public string GetNvlinkInfo
        {
            get
            {
                // NvlinkAvailable takes precedence over Nvlink: "Available", else "Request" when
                // Nvlink is set, else "No support". GetNvlinkInfoColor follows the same order.
                if (NvlinkAvailable) return "Available";
                return Nvlink ? "Request" : "No support";
            }
        }

        public string GetNvlinkInfoColor
        {
            get
            {
                if (NvlinkAvailable) return "#75B943";
                return Nvlink ? "#19B5FE" : "#ff9500";
            }
        }

        /// <summary>Pay as you go | Plan rental
        /// /// Only plan rental</summary>
        public string GetRentalType => RentByHour ? "Pay as you go | Plan rental" : "Only plan rental";

        /// <summary>giá theo rental type</summary>
        public double GetPrice
        {
            get
            {
                // For flexible rental with RentByHour false, this returns the week price as an
                // hourly rate (e.g. 200 gives 1.19), while a fixed WEEK block returns 200 itself.
                // Missing prices become 0.
                if (RentalType == RentalType.FLEXIBLE_RENTAL) return RentByHour ? PriceHour ?? 0 : GetPriceWeekPromotion ?? 0;

                switch (FixedRentalBlockType)
                {
                    case Period.THREE_HOUR:
                        return PriceThreeHour ?? 0;
                    case Period.SIX_HOUR:
                        return PriceSixHour ?? 0;
                    case Period.DAY:
                        return PriceDay ?? 0;
                    case Period.WEEK:
                        return PriceWeek ?? 0;
                    case Period.MONTH:
                        return PriceMonth ?? 0;
                    // Any period not listed above falls back to PriceHour.
                    default:
                        return PriceHour ?? 0;
                }
            }
        }

        public string GetTypeCardFirst
        {
            get
            {
                // Takes the first space-separated word of DetailGraphic, e.g. "X Y Z" gives X here
                // and Z from GetTypeCardLast. A single word appears here, and GetTypeCardLast then
                // returns empty text.
                var dev = SplitGraphic();
                return dev.Length > 0 ? dev[0] : string.Empty;
            }
        }

        public string GetTypeCardLast
        {
            get
            {
                var dev = SplitGraphic();
                return dev.Length > 1 ? dev[^1] : string.Empty;
            }
        }

        private string[] SplitGraphic()
        {
            // RemoveEmptyEntries drops the empty parts that repeated spaces would otherwise
            // create.
            return !string.IsNullOrWhiteSpace(DetailGraphic)
                ? DetailGraphic.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                : Array.Empty<string>();
        }
    }
}
