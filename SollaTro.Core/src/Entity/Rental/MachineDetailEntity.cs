/*
 * Flat view of one rented machine: status, operating system, connection endpoints, package
 * hardware, prices, fixed-rental window, snapshot and online state, plus display helpers computed
 * from them. Read-only getters such as GetTextPayAsYouGo, FixedRentalDuration and
 * IsShowWarningExpiredFixedRental recompute from the current fields and DateTime.UtcNow on every
 * read. The three Update methods instead store their results in FixedRentalTimeRemaining,
 * EstimatedTotal and Duration, which stay unchanged until the method is called again. StartTime,
 * StartDate and EndDate are compared directly with DateTime.UtcNow, so they are treated as UTC
 * values. DurationToString formats spans for FixedRentalDuration and UpdateDuration, and
 * UpdateFixedRentalTimeRemaining repeats the same format inline.
 */
using SollaTro.Core.Entity.Machine;
using SollaTro.Core.Enums.Rental;
using System;
using System.Linq;
using OperatingSystem = SollaTro.Core.Enums.Rental.OperatingSystem;

namespace SollaTro.Core.Entity.Rental
{
    public class MachineDetailEntity
    {
        public string UserId { get; set; }
        public long Id { get; set; }
        public string Name { get; set; }
        public string DeviceName { get; set; }
        public MachineStatus Status { get; set; }
        public OperatingSystem OperatingSystem { get; set; }
        public string OperatingSystemText { get; set; }
        public string OsVersion { get; set; }
        public string Osbuild { get; set; }
        public bool BootReady { get; set; }
        public bool CanClone { get; set; }
        public DateTime? StartTimeProcessing { get; set; }
        public int Uptime { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public bool Billed { get; set; }
        public bool HardwareFixation { get; set; }
        public long VhdxLength { get; set; }
        public BootStepStatus BootStep { get; set; }
        public decimal LoadingProgress { get; set; }
        public bool IsImageCompressed { get; set; }
        public bool IsDisconnectedInternet { get; set; }
        public bool IsDomainMember { get; set; }
        public bool PackageAvailable { get; set; }
        public bool RentByHour { get; set; }
        public bool RentByFixedRental { get; set; }
        /// <summary>
        /// Written by UpdateEstimateTotal; 0 unless the machine is running and not on a fixed
        /// rental.
        /// </summary>
        public double EstimatedTotal { get; set; }
        public string Duration { get; set; }
        public decimal? EstimatedCreditback { get; set; }
        public string CampaignName { get; set; }
        public bool FixedRental { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Read by IsShowWarningExpiredFixedRental: when true, the expiry warning is never shown.
        /// </summary>
        public bool ContinueRunning { get; set; } = false;
        public int FixedRentalId { get; set; }
        public int FixedRentalNumberMachine { get; set; }
        /// <summary>
        /// Written only by UpdateFixedRentalTimeRemaining; null when not a fixed rental or a date
        /// is missing.
        /// </summary>
        public string FixedRentalTimeRemaining { get; set; }
        public string FixedRentalStartToEnd { get; set; }
        public decimal? FixedRentalSpent { get; set; }
        public decimal? CashbackAmount { get; set; }
        public bool SchedulerMachineShutdownMachineEnabled { get; set; }
        public DateTime? SchedulerMachineShutdownMachineStartAt { get; set; }
        public string SchedulerMachineShutdownMachineTimeRemaining { get; set; }
        public string MacAddress { get; set; }
        public string IpAddress { get; set; }
        public string RemoteUser { get; set; }
        public string RemotePassword { get; set; }
        public string ServerId { get; set; }
        public string RemoteAddress { get; set; }
        public int RemotePort { get; set; }
        public string BackupRemoteAddress { get; set; }
        public int BackupRemotePort { get; set; }
        public string LeasedRemoteAddress { get; set; }
        public int LeasedRemotePort { get; set; }
        public string SshPort { get; set; }
        public string ServerGateway { get; set; }
        public ServiceType ServiceType { get; set; }
        public string PackageId { get; set; }
        public int NumberCard { get; set; }
        public string PackageName { get; set; }
        public string PackageDescription { get; set; }
        public string DetailGraphic { get; set; }
        public string DetailChipset { get; set; }
        public string DetailMemory { get; set; }
        public string DetailStorage { get; set; }
        public string MasterName { get; set; }
        public string MasterDescription { get; set; }
        public decimal Tflops { get; set; }
        public string Microarchitecture { get; set; }
        public bool IsPaidToBoot { get; set; }
        public decimal TotalRechargeBoot { get; set; }
        public decimal? PriceHour { get; set; }
        public decimal? PriceDay { get; set; }
        public decimal? PriceWeek { get; set; }
        public decimal? PriceMonth { get; set; }
        public decimal? PriceSixHour { get; set; }
        public decimal? PriceThreeHour { get; set; }
        public decimal? MinimumCreate { get; set; }
        public decimal? MinimumBoot { get; set; }
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Minimum boot charge divided by the hourly price, rounded to two decimals, e.g.
        /// MinimumBoot 5 and PriceHour 2 give 2.5 hours. If either is null the quotient is null and
        /// the cast to double throws InvalidOperationException; a zero PriceHour throws
        /// DivideByZeroException.
        /// </summary>
        public double GetMinimumHourBoot => Math.Round((double)(MinimumBoot / PriceHour), 2);
        public bool EnabledGateway { get; set; }
        public bool MacCanUse { get; set; }
        public bool HaveSnapshot { get; set; } = false;
        public bool IsSnsCreating { get; set; } = false;
        public bool IsSnsRestoring { get; set; } = false;
        public int SnsCount { get; set; } = 0;
        public decimal SnsProgress { get; set; } = 0;
        public bool IsProcessMonitor { get; set; } = false;

        public bool IsParsecActived { get; set; } = false;

        public bool SoftwareLicenseEnabled { get; set; } = false;
        public int SoftwareLicenseId { get; set; } = 0;
        /// <summary>
        /// Last space-separated word of PackageName, e.g. "Pro GPU X1" gives "X1". Split always
        /// yields at least one element, so a single word returns itself and a trailing space
        /// returns an empty string; null or empty PackageName also gives an empty string.
        /// </summary>
        public string GetShortName
        {
            get
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.PackageName))
                    {
                        string[] packageName = this.PackageName.Split(' ');
                        if (packageName.Count() > 0)
                        {
                            return packageName[packageName.Count() - 1];
                        }
                    }

                    return string.Empty;
                }
                catch (Exception)
                {

                }

                return string.Empty;
            }
        }

        /// <summary>
        /// PackageName with GetShortName cut from its end and trimmed, e.g. "Pro GPU X1" gives "Pro
        /// GPU"; a one-word name gives an empty string. Any exception is swallowed and yields an
        /// empty string.
        /// </summary>
        public string GetShortNameType
        {
            get
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.PackageName))
                    {
                        return PackageName.Substring(0, PackageName.Length - GetShortName.Length).Trim();
                    }

                    return string.Empty;
                }
                catch (Exception)
                {

                }

                return string.Empty;
            }
        }

        /// <summary>
        /// First space-separated word of DetailGraphic, e.g. "Alpha 24" gives "Alpha". It is
        /// returned only when PackageName is non-empty; otherwise the result is an empty string.
        /// </summary>
        public string GetTypeCardFirst
        {
            get
            {
                if (!string.IsNullOrEmpty(this.PackageName))
                {
                    string[] detailGraphic = this.DetailGraphic.Split(' ');
                    string rs = string.Empty;
                    if (detailGraphic.Count() > 0)
                    {
                        rs = detailGraphic[0];
                    }

                    return rs;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Last word of DetailGraphic, only when it has two or more words, so a single word gives
        /// an empty string instead of repeating GetTypeCardFirst. Also gated on a non-empty
        /// PackageName.
        /// </summary>
        public string GetTypeCardLast
        {
            get
            {
                if (!string.IsNullOrEmpty(this.PackageName))
                {
                    string[] detailGraphic = this.DetailGraphic.Split(' ');
                    string rs = string.Empty;
                    if (detailGraphic.Count() > 1)
                    {
                        rs = detailGraphic[detailGraphic.Count() - 1];
                    }

                    return rs;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// With a positive MinimumBoot, shows the minimum hours as "N FIRST HOUR" until more than
        /// one hour has passed since StartTime, then "PAY AS YOU GO"; e.g. MinimumBoot 3 and
        /// PriceHour 1.5 give "2 FIRST HOUR". The comparison is strict, so at exactly one hour the
        /// first-hour text still shows. StartTime must be set in this branch, since StartTime.Value
        /// throws InvalidOperationException on null.
        /// </summary>
        public string GetTextPayAsYouGo
        {
            get
            {
                if (MinimumBoot != null && MinimumBoot > 0)
                {
                    DateTime utcTimeNow = DateTime.UtcNow;
                    var time = utcTimeNow - StartTime.Value;
                    if ((decimal)time.TotalHours > 1)
                    {
                        return "PAY AS YOU GO";
                    }
                    return $"{Math.Round((double)(MinimumBoot / PriceHour), 2)} FIRST HOUR";
                }
                else
                {
                    return "PAY AS YOU GO";
                }
            }
        }

        /// <summary>
        /// Planned length of a fixed rental from StartDate to EndDate, formatted by
        /// DurationToString, e.g. a span of 50 hours 30 minutes gives "2d 2h 30m". Returns "--"
        /// when EndDate is before StartDate, and null when not a fixed rental or either date is
        /// missing.
        /// </summary>
        public string FixedRentalDuration
        {
            get
            {
                string resutl = null;
                if (this.FixedRental)
                {
                    if (this.StartDate != null && this.EndDate != null)
                    {
                        TimeSpan timeDifferent = this.EndDate.Value - this.StartDate.Value;
                        if (DateTime.Compare(this.EndDate.Value, this.StartDate.Value) < 0)
                            return "--";

                        return DurationToString(timeDifferent);
                    }
                }
                return resutl;
            }
        }

        /// <summary>
        /// Stores the countdown to EndDate in FixedRentalTimeRemaining using the same three formats
        /// as DurationToString, or "Expired !" once EndDate is past. StartDate must also be set
        /// even though only EndDate is used, otherwise the result is null. The stored text does not
        /// refresh itself, so it must be called again.
        /// </summary>
        public void UpdateFixedRentalTimeRemaining()
        {
            string resutl = null;
            if (this.FixedRental)
            {
                if (this.StartDate != null && this.EndDate != null)
                {
                    TimeSpan timeDifferent = this.EndDate.Value - DateTime.UtcNow;
                    if (DateTime.Compare(this.EndDate.Value, DateTime.UtcNow) < 0)
                        resutl = "Expired !";
                    else
                    {

                        if (timeDifferent.TotalDays < 1 && timeDifferent.Hours == 0)
                        {
                            resutl = $"{timeDifferent.Minutes}m";
                        }
                        else if (timeDifferent.TotalDays < 1)
                        {
                            resutl = $"{timeDifferent.Hours}h {timeDifferent.Minutes}m";
                        }
                        else
                        {
                            resutl = $"{(int)Math.Floor(timeDifferent.TotalDays)}d {timeDifferent.Hours}h {timeDifferent.Minutes}m";
                        }
                    }
                }
            }
            this.FixedRentalTimeRemaining = resutl;
        }
        /// <summary>
        /// Stores elapsed hours since StartTime times PriceHour, rounded to two decimals, e.g. 1.5
        /// hours at 2.00 per hour gives 3.00. Fixed rentals and any status other than RUNNING give
        /// 0, and a null StartTime or PriceHour throws inside the try and also gives 0.
        /// </summary>
        public void UpdateEstimateTotal()
        {
            double estimateTotal = 0;
            try
            {
                if (this.Status == MachineStatus.RUNNING)
                {
                    if (this.FixedRental)
                    {
                        estimateTotal = 0;
                    }
                    else
                    {
                        TimeSpan timeDifferent = DateTime.UtcNow - this.StartTime.Value;
                        estimateTotal = Math.Round((timeDifferent.TotalHours * (double)this.PriceHour.Value), 2);
                    }
                }
                else
                {
                    estimateTotal = 0;
                }
            }
            catch
            {
                estimateTotal = 0;
            }

            this.EstimatedTotal = estimateTotal;
        }

        /// <summary>
        /// Stores the running time since StartTime in Duration via DurationToString. A StartTime
        /// later than the current UTC time gives "Unknown"; a machine that is not running, or a
        /// null StartTime that throws, gives "0m".
        /// </summary>
        public void UpdateDuration()
        {
            string resutl = null;
            try
            {
                if (Status == MachineStatus.RUNNING)
                {
                    TimeSpan timeDifferent = DateTime.UtcNow - this.StartTime.Value;
                    if (DateTime.Compare(DateTime.UtcNow, this.StartTime.Value) < 0)
                        resutl = "Unknown";
                    else
                        resutl = DurationToString(timeDifferent);
                }
                else
                {
                    resutl = "0m";
                }
            }
            catch
            {
                resutl = "0m";
            }

            this.Duration = resutl;
        }
        /// <summary>
        /// Formats a span in one of three forms, dropping seconds: under a day with no whole hours,
        /// minutes only (45 seconds gives "0m"); under a day, hours and minutes (90 minutes gives
        /// "1h 30m"); otherwise whole days, hours and minutes (26 hours 5 minutes gives "1d 2h
        /// 5m").
        /// </summary>
        static string DurationToString(TimeSpan timeDiff)
        {
            if (timeDiff.TotalDays < 1 && timeDiff.Hours == 0)
            {
                return $"{timeDiff.Minutes}m";
            }
            else if (timeDiff.TotalDays < 1)
            {
                return $"{timeDiff.Hours}h {timeDiff.Minutes}m";
            }
            else
            {
                return $"{(int)Math.Floor(timeDiff.TotalDays)}d {timeDiff.Hours}h {timeDiff.Minutes}m";
            }
        }
        /// <summary>
        /// True for a fixed rental without ContinueRunning when EndDate is at most five minutes
        /// away, e.g. 3 minutes left gives true and 10 minutes gives false. After EndDate passes
        /// the span is negative, so Minutes is negative and the test stays true until an hour has
        /// gone by and Hours becomes nonzero.
        /// </summary>
        public bool IsShowWarningExpiredFixedRental
        {
            get
            {
                if (this.FixedRental && !this.ContinueRunning)
                {
                    if (this.StartDate != null && this.EndDate != null)
                    {
                        TimeSpan timeDifferent = this.EndDate.Value - DateTime.UtcNow;
                        return (timeDifferent.TotalDays < 1) && (timeDifferent.Hours == 0) && (timeDifferent.Minutes <= 5);
                    }
                }
                return false;
            }
        }

        public bool IsResetting
        {
            get
            {
                return this.Status == MachineStatus.RESET || this.Status == MachineStatus.RESTARTING;
            }
        }

        public bool IsRunning
        {
            get
            {
                return this.Status == MachineStatus.RUNNING;
            }
        }

        /// <summary>
        /// True for non-fixed rentals whose Status is in
        /// MachineConditions.ShowTypeRentalPayAsYouGo; IsShowPlanRental covers the fixed-rental
        /// side.
        /// </summary>
        public bool IsShowPayAsYouGo
        {
            get
            {
                return !this.FixedRental && MachineConditions.ShowTypeRentalPayAsYouGo.Contains(this.Status);
            }
        }

        public bool IsShowPlanRental
        {
            get
            {
                return this.FixedRental;
            }
        }

        /// <summary>
        /// Tooltip text built from IsMachineOnline and DisconnectedTime. The stored time is printed
        /// and reparsed with the current culture, which drops fractions of a second, then marked as
        /// UTC, converted to local time and formatted with the pattern MMM dd yyyy hh:mm tt. Any
        /// exception, such as a failed parse, gives an empty string.
        /// </summary>
        public string GetTooltipDisconnected
        {
            get
            {
                try
                {
                    if (this.IsMachineOnline)
                    {
                        return "Machine is online";
                    }
                    else
                    {
                        if (this.DisconnectedTime != null)
                        {
                            DateTime tempTime = this.DisconnectedTime.Value;
                            var dateTimeDisconnect = DateTime.SpecifyKind(DateTime.Parse(tempTime.ToString()), DateTimeKind.Utc).ToLocalTime();
                            return $"Machine was disconnected at {dateTimeDisconnect.ToString("MMM dd yyyy hh:mm tt")}";
                        }
                        return "Machine was disconnected";
                    }
                }
                catch (Exception)
                {

                }

                return string.Empty;
            }
        }

        public bool IsDemo { get; set; } = false;

        /// <summary>
        /// True when PackageName is null or empty, the same test that makes the name and graphic
        /// helpers return empty strings.
        /// </summary>
        public bool IsNoSupport
        {
            get
            {
                return string.IsNullOrEmpty(this.PackageName);
            }
        }

        public bool IsMachineOnline { get; set; }
        public DateTime? DisconnectedTime { get; set; }

        public long DemoRemainingSeconds { get; set; }
    }
}
