/*
 * Holds one notification for a user, tied to a machine. It has independent seen and read flags,
 * creation and modification stamps, and a region of billing and transaction fields for
 * notifications about charges and payments.
 */
using SollaTro.Core.Enums.Notifications;
using SollaTro.Core.Enums.Rental.Transaction;
using System;

namespace SollaTro.Core.Entity.Notifications
{
    public class NotificationEntity
    {
        public int Id { get; set; }

        public string UserId { get; set; }

        public NotificationId NotificationId { get; set; }

        public long MachineId { get; set; }

        /// <summary>
        /// Status reuses the PaginationStatus enum rather than a type specific to notifications.
        /// </summary>
        public PaginationStatus Status { get; set; }

        /// <summary>
        /// Seen and Read are separate flags, so a notification can be marked seen without being
        /// read.
        /// </summary>
        public bool Seen { get; set; }

        public bool Read { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Content { get; set; }

        public string ImageUrl { get; set; }

        public string HyperlinkUrl { get; set; }

        public DateTime CreatedAt { get; set; }

        public string CreatedBy { get; set; }

        public DateTime LastModifiedAt { get; set; }

        public string LastModifiedBy { get; set; }

        #region Billing properties

        public string MachineName { get; set; }
        public string PackageName { get; set; }
        /// <summary>
        /// PackageServiceType is a raw int, while the payment method below is typed as an enum.
        /// </summary>
        public int PackageServiceType { get; set; }
        public string PackageDescription { get; set; }
        public string BillingCode { get; set; }

        /// <summary>
        /// Point amounts are decimal, like the transaction amounts, so sums of them avoid binary
        /// floating-point rounding.
        /// </summary>
        public decimal BillingTalbemexPoint { get; set; }

        public decimal BillingBonusPoint { get; set; }

        public DateTime BillingStartTime { get; set; }

        public DateTime BillingEndTime { get; set; }

        public bool Rated { get; set; }

        /// <summary>
        /// Transaction
        /// </summary>
        public string TransactionCode { get; set; }

        /// <summary>
        /// Despite its Id suffix, this holds the PaymentMethod enum value itself.
        /// </summary>
        public PaymentMethod TransactionPaymentMethodId { get; set; }

        public decimal TransactionAmount { get; set; }

        public decimal TransactionTalbemexPoint { get; set; }

        public decimal TransactionBonusPoint { get; set; }

        #endregion
    }
}
