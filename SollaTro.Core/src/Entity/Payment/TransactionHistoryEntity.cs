/*
 * Models one row of payment history, with invoice-VAT details and a pending pay link that counts
 * down. Status is 1 for success, 2 canceled, 3 incomplete and 4 failed. The Status setter raises
 * change notifications for itself and for several flags derived from it. A caller passes the
 * current time to RefreshPayLink, which rewrites TimeRemaining and, once the window has closed,
 * clears PayUrl and sets Status to 2. The invoice flags depend on whether LastModifiedAt is more
 * than one day before UtcNow.
 */
using SollaTro.Core.Enums.Rental.Transaction;
using SollaTro.Core.Enums.User;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TransactionTypeEnum = SollaTro.Core.Enums.Rental.Transaction.TransactionType;

namespace SollaTro.Core.Entity.Payment
{
    public class TransactionHistoryEntity : INotifyPropertyChanged
    {
        private int _status;
        private string _timeRemaining;

        public event PropertyChangedEventHandler PropertyChanged;

        public TransactionTypeEnum Type { get; set; }

        public string Id { get; set; } // bill_code

        public DateTime LastModifiedAt { get; set; }
        public PaymentMethod PaymentMethodId { get; set; }
        public string PaymentMethodDescription { get; set; }

        /// <summary>Status tổng (int 1..4).</summary>
        public int Status
        {
            get => _status;
            set
            {
                if (_status == value) return;
                _status = value;
                OnPropertyChanged(nameof(Status));
                // These properties are computed from Status, so the setter announces them as well,
                // letting bound views re-read them.
                OnPropertyChanged(nameof(StatusShow));
                OnPropertyChanged(nameof(IsShowLinkExpired));
                OnPropertyChanged(nameof(IsShowInComplete));
            }
        }

        public decimal Amount { get; set; }

        public decimal TalbemexPoint { get; set; }

        public decimal BonusPoint { get; set; }

        public decimal? Balance { get; set; }
        public decimal? ExtraBalance { get; set; }

        public string TransactionId { get; set; }

        public string Details { get; set; }

        /// <summary>
        /// "5m 12s", empty string when expired.
        /// </summary>
        public string TimeRemaining
        {
            get => _timeRemaining;
            set
            {
                // An equal value is ignored, so repeated refreshes that produce the same text
                // raise no event.
                if (_timeRemaining == value) return;
                _timeRemaining = value;
                OnPropertyChanged(nameof(TimeRemaining));
            }
        }

        /// <summary>
        /// Raw expiration from server. Only meaningful while Status == 3.
        /// </summary>
        public DateTimeOffset? ExpiresAt { get; set; }

        /// <summary>Invoice VAT.</summary>
        public string BillingName { get; set; }
        public string BillingAddress { get; set; }
        public string BillingPhone { get; set; }
        public string BillingTaxCode { get; set; }
        public int? ExportInvoiceId { get; set; }
        public CustomerType ExportInvoiceCustomerType { get; set; }
        public string ExportInvoiceName { get; set; }
        public string ExportInvoiceTax { get; set; }
        public string ExportInvoiceAddress { get; set; }
        public string ExportInvoiceEmail { get; set; }
        public string ExportInvoiceNote { get; set; }

        /// <summary>Link pay.<br/>
        /// Null after expiration flip to 2.</summary>
        public string PayUrl { get; set; }

        public bool IsUserVN { get; set; }

        /// <summary>
        /// Recompute TimeRemaining from ExpiresAt / now. Flips Status to 2
        /// (canceled) once the window closes.
        /// </summary>
        public bool RefreshPayLink(DateTimeOffset now)
        {
            // Only an incomplete transaction with a known expiry counts down; any other row
            // returns false and leaves every field untouched.
            if (Status != 3 || !ExpiresAt.HasValue)
                return false;

            var left = ExpiresAt.Value - now;
            // At or past expiry, the remaining time is emptied, the pay link cleared and Status
            // set to 2, whose setter notifies the view; the method then returns false, as for rows
            // that are not counting down.
            if (left <= TimeSpan.Zero)
            {
                TimeRemaining = string.Empty; 
                PayUrl = null; 
                Status = 2; // canceled
                return false;
            }

            // At one minute or more, this shows whole minutes plus zero-padded seconds; otherwise
            // seconds alone. E.g. 312 seconds left gives "5m 12s" and 45 seconds gives "45s".
            TimeRemaining = left.TotalMinutes >= 1
                ? $"{(int)left.TotalMinutes}m {left.Seconds:00}s"
                : $"{left.Seconds}s";

            return true;
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Khóa dịch trạng thái (int 1..4).</summary>
        public string StatusTextKey => Status switch
        {
            1 => "Recharge.History.StatusPaySuccess",    // thành công
            2 => "Recharge.History.StatusCanceled",      // hủy
            3 => "Recharge.History.StatusIncomplete",    // chưa hoàn thành
            4 => "Recharge.History.StatusPayFailed",     // thanh toán thất bại
            _ => "ExtraService.History.StatusUnknown"    
        };

        /// <summary>Convenience string computed from <see cref="StatusTextKey"/>.</summary>
        public string StatusShow => Localization.Get(StatusTextKey);

        
        public bool IsShowInvoice => Status == 1;

        /// <summary>
        /// Both VAT flags need a successful transaction by a VN user; they differ only in whether
        /// the one-day export window has passed.
        /// </summary>
        public bool IsShowInvoiceVAT => Status == 1 && IsUserVN && !ExportInvoiceExpired;

        public bool IsShowInvoiceVATExpired => Status == 1 && IsUserVN && ExportInvoiceExpired;

        /// <summary>
        /// After the window has passed, VAT info stays visible only if an export invoice id is
        /// recorded; before that, it is always visible.
        /// </summary>
        public bool IsShowInfoVAT
        {
            get
            {
                if (ExportInvoiceExpired)
                {
                    return ExportInvoiceId != null;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// True exactly in the case where IsShowInfoVAT stays true after the window: the window has
        /// passed and an export invoice id exists.
        /// </summary>
        public bool IsShowTextSendRequestExpiredVAT
        {
            get
            {
                if (ExportInvoiceExpired && ExportInvoiceId != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsShowLinkExpired => Status == 2;

        public bool IsShowInComplete => Status == 3;

        public bool IsShowCopyId => Status == 1;

        /// <summary>
        /// The subtraction ignores DateTime.Kind, so LastModifiedAt is expected in UTC. The limit
        /// is strictly more than one day: 30 hours gives 1.25 days and counts as expired, while
        /// exactly 24 hours does not.
        /// </summary>
        public bool ExportInvoiceExpired
        {
            get
            {
                try
                {
                    var date2 = DateTime.UtcNow - LastModifiedAt;
                    return date2.TotalDays > 1;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
