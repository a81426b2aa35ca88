/*
 * Represents a user notification (transaction, billing shutdown, fixed rental, machine start and
 * others) mapped from NotificationEntity. Map copies the fields and computes BillingDuration once.
 * ContentShow builds the display text per NotificationId with a localized point label, and the
 * ShowButton properties decide button visibility from the billing code, the transaction code and
 * the rating state.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Entity.Notifications;
using SollaTro.Core.Enums.Notifications;
using SollaTro.Core.Enums.Rental.Transaction;

namespace SollaTro.Core.Dto.Rental
{
    public class NotificationDto
    {


        public int Id { get; set; }
        public NotificationId NotificationId { get; set; }
        public long MachineId { get; set; }
        public bool Seen { get; set; }
        public bool Read { get; set; }
        public DateTime CreatedAt { get; set; }
        public string CreatedBy { get; set; }
        public string MachineName { get; set; }
        public string PackageName { get; set; }

        public int PackageServiceType { get; set; }
        public string PackageDescription { get; set; }
        public string BillingCode { get; set; }
        public decimal BillingTalbemexPoint { get; set; }
        public decimal BillingBonusPoint { get; set; }
        public string BillingDuration { get; set; }
        public DateTime BillingStartTime { get; set; }
        public DateTime BillingEndTime { get; set; }
        public bool Rated { get; set; }

        public string TransactionCode { get; set; }
        public PaymentMethod TransactionPaymentMethodId { get; set; }
        public decimal TransactionAmount { get; set; }
        public decimal TransactionTalbemexPoint { get; set; }
        public decimal TransactionBonusPoint { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }
        public string Content { get; set; }

        public string ImageUrl { get; set; }
        public string HyperlinkUrl { get; set; }

        /// <summary>
        /// Returns null for a null entity. BillingDuration is fixed at mapping time, so changing
        /// the start or end time afterwards does not update it.
        /// </summary>
        public static NotificationDto Map(NotificationEntity result)
        {
            if (result == null)
            {
                return null;
            }

            return new NotificationDto
            {
                Id = result.Id,
                NotificationId = result.NotificationId,
                MachineId = result.MachineId,
                Seen = result.Seen,
                Read = result.Read,
                CreatedAt = result.CreatedAt,
                CreatedBy = result.CreatedBy,
                MachineName = result.MachineName,
                PackageName = result.PackageName,
                PackageServiceType = result.PackageServiceType,
                PackageDescription = result.PackageDescription,
                BillingCode = result.BillingCode,
                BillingTalbemexPoint = result.BillingTalbemexPoint,
                BillingBonusPoint = result.BillingBonusPoint,
                BillingStartTime = result.BillingStartTime,
                BillingEndTime = result.BillingEndTime,
                BillingDuration = calculateBillingDuration(result),
                Rated = result.Rated,
                TransactionCode = result.TransactionCode,
                TransactionPaymentMethodId = result.TransactionPaymentMethodId,
                TransactionAmount = result.TransactionAmount,
                TransactionTalbemexPoint = result.TransactionTalbemexPoint,
                TransactionBonusPoint = result.TransactionBonusPoint,
                Title = result.Title,
                Description = result.Description,
                Content = result.Content,
                ImageUrl = result.ImageUrl,
                HyperlinkUrl = result.HyperlinkUrl
            };
        }

        /// <summary>
        /// Takes end minus start and lists only the units that are not zero, joined by spaces, in
        /// singular or plural. A span of 1 day 2 h 0 min 30.6 s becomes "1 day 2 hours 31 seconds".
        /// A zero or negative span gives an empty string, because every unit is then zero or below.
        /// </summary>
        private static string calculateBillingDuration(NotificationEntity notificationEntity)
        {
            string R = string.Empty;
            TimeSpan tsDiff = notificationEntity.BillingEndTime - notificationEntity.BillingStartTime;

            // Example: 59.5 s becomes 60.5 s, so Minutes is 1 and Seconds is 0, and the text is "1
            // minute".
            if (tsDiff.Milliseconds >= 500)
            {
                // Round up to next second (avoid losing time between milliseconds)
                tsDiff = tsDiff.Add(TimeSpan.FromSeconds(1));
            }

            if (tsDiff.Days > 0)
            {
                if (!string.IsNullOrEmpty(R)) R += " ";
                R += string.Format("{0} {1}", tsDiff.Days, tsDiff.Days > 1 ? "days" : "day");
            }

            if (tsDiff.Hours > 0)
            {
                if (!string.IsNullOrEmpty(R)) R += " ";
                R += string.Format("{0} {1}", tsDiff.Hours, tsDiff.Hours > 1 ? "hours" : "hour");
            }

            if (tsDiff.Minutes > 0)
            {
                if (!string.IsNullOrEmpty(R)) R += " ";
                R += string.Format("{0} {1}", tsDiff.Minutes, tsDiff.Minutes > 1 ? "minutes" : "minute");
            }

            if (tsDiff.Seconds > 0)
            {
                if (!string.IsNullOrEmpty(R)) R += " ";
                R += string.Format("{0} {1}", tsDiff.Seconds, tsDiff.Seconds > 1 ? "seconds" : "second");
            }

            return R;
        }

        /// <summary>
        /// UI-only display text for notification list with friendly formatting.
        /// Falls back to Description/Content/Title if template not satisfied.
        /// </summary>
        public string ContentShow
        {
            get
            {
                // Catches every exception type, so a failure in the localization lookup or in
                // formatting returns the fallback text instead of reaching the caller.
                try
                {
                    return BuildContentShow();
                }
                catch
                {
                    if (!string.IsNullOrWhiteSpace(Description)) return Description;
                    if (!string.IsNullOrWhiteSpace(Content)) return Content;
                    return Title ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Amounts are cast to double before formatting, so 10.50m prints as "10.5" instead of
        /// "10.50". The point label is looked up once through Localization.Get under the key
        /// "Point".
        /// </summary>
        private string BuildContentShow()
        {
            string pointLabel = Localization.Get("Point");
            switch (NotificationId)
            {
                case NotificationId.TRANSACTION:
                {
                    string points = string.Empty;
                    // Example: Talbemex 100, Bonus 20, Amount 5 gives "You have successfully
                    // deposited $5. 100 [label], 20 Bonus points has been added to your account".
                    // When both point values are zero, points is empty and the sentence starts
                    // with a blank.
                    if (TransactionTalbemexPoint > 0m) points += $"{(double)(TransactionTalbemexPoint)} {pointLabel}";
                    if (TransactionBonusPoint > 0m)
                    {
                        if (string.IsNullOrEmpty(points)) points += $"{(double)(TransactionBonusPoint)} Bonus points";
                        else points += $", {(double)(TransactionBonusPoint)} Bonus points";
                    }

                    // When there is no positive deposit amount, only the points sentence is
                    // returned.
                    if ((double)TransactionAmount > 0d)
                    {
                        return $"You have successfully deposited ${(double)(TransactionAmount)}. {points} has been added to your account";
                    }
                    return points + " has been added to your account";
                }

                case NotificationId.BILLING_SHUTDOWN:
                {
                    string usedPoints = string.Empty;
                    // Builds the used-points text the same way as a transaction. The duration
                    // comes from DurationText.
                    if (BillingTalbemexPoint > 0m) usedPoints += $"{(double)(BillingTalbemexPoint)} {pointLabel}";
                    if (BillingBonusPoint > 0m)
                    {
                        if (string.IsNullOrEmpty(usedPoints)) usedPoints += $"{(double)(BillingBonusPoint)} Bonus points";
                        else usedPoints += $", {(double)(BillingBonusPoint)} Bonus points";
                    }
                    return $"Thank you for using our service. You used {usedPoints} with machine #{MachineId} for {DurationText}";
                }

                case NotificationId.CREATED_FIXED_RENTAL:
                {
                    // Any point value of zero or below is shown as "0" followed by the label.
                    string usedTalbemex = (BillingTalbemexPoint > 0m) ? $"{(double)(BillingTalbemexPoint)} {pointLabel}" : $"0 " + pointLabel;
                    return $"You used {usedTalbemex} with machine #{MachineId} for rental plan {DurationText}";
                }

                case NotificationId.MACHINE_IS_RUNNING:
                {
                    return $"Machine  #{MachineId} ({MachineName})  booted successfully.";
                }

                // Any other notification type uses the same fallback order as the catch block.
                default:
                {
                    if (!string.IsNullOrWhiteSpace(Description)) return Description;
                    if (!string.IsNullOrWhiteSpace(Content)) return Content;
                    return Title ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Prefers the precomputed BillingDuration. A start or end in year 1 (the DateTime default)
        /// counts as unset and gives an empty string; otherwise the text is recomputed from the two
        /// times.
        /// </summary>
        private string DurationText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(BillingDuration))
                {
                    return BillingDuration;
                }
                if (BillingStartTime.Year <= 1 || BillingEndTime.Year <= 1)
                {
                    return string.Empty;
                }
                return FormatDuration(BillingEndTime - BillingStartTime);
            }
        }

        /// <summary>
        /// Uses the same rounding, units and pluralization as calculateBillingDuration, so the same
        /// span gives the same text either way.
        /// </summary>
        private static string FormatDuration(TimeSpan timeDiff)
        {
            if (timeDiff.Milliseconds >= 500)
            {
                timeDiff = timeDiff.Add(TimeSpan.FromSeconds(1));
            }

            var parts = new List<string>();
            if (timeDiff.Days > 0)
                parts.Add($"{timeDiff.Days} {(timeDiff.Days > 1 ? "days" : "day")}");
            if (timeDiff.Hours > 0)
                parts.Add($"{timeDiff.Hours} {(timeDiff.Hours > 1 ? "hours" : "hour")}");
            if (timeDiff.Minutes > 0)
                parts.Add($"{timeDiff.Minutes} {(timeDiff.Minutes > 1 ? "minutes" : "minute")}");
            if (timeDiff.Seconds > 0)
                parts.Add($"{timeDiff.Seconds} {(timeDiff.Seconds > 1 ? "seconds" : "second")}");

            return string.Join(" ", parts);
        }

        public bool ShowButtonRating
        {
            get
            {
                // Shown only for shutdown notifications that have a billing code and have not been
                // rated yet.
                return !Rated && !string.IsNullOrEmpty(BillingCode) && NotificationId == NotificationId.BILLING_SHUTDOWN;
            }
        }

        public bool ShowButtonBilling
        {
            get
            {
                // Shown for any notification type that has a billing code.
                return !string.IsNullOrEmpty(BillingCode);
            }
        }

        public bool ShowButtonInvoice
        {
            get
            {
                // Shown whenever there is a transaction code, whatever the notification type.
                return !string.IsNullOrEmpty(TransactionCode);
            }
        }

        public NotificationDto()
        {
        }
    }
}
