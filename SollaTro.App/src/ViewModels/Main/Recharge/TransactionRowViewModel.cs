using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.Payment;
using SollaTro.Core.Enums.Rental.Transaction;

namespace SollaTro.App.ViewModels.Main.Recharge;

/// <summary>
/// One recharge or coupon transaction as the history rows show it, over the server's
/// TransactionHistoryEntity. Status: 1 paid, 2 cancelled, 3 incomplete (unpaid, payable until it
/// expires), 4 failed. A change on the entity (the countdown, an expiry) refreshes every column.
/// </summary>
public sealed class TransactionRowViewModel : ObservableObject
{
    public TransactionRowViewModel(TransactionHistoryEntity entity)
    {
        Entity = entity;
        entity.PropertyChanged += (_, _) => OnPropertyChanged(string.Empty);
    }

    public TransactionHistoryEntity Entity { get; }

    public string? Id => Entity.Id;
    public string? TransactionId => Entity.TransactionId;
    public bool HasTransactionId => !string.IsNullOrEmpty(TransactionId);
    public int Status => Entity.Status;
    public string StatusKey => Entity.StatusTextKey;
    public PaymentMethod PaymentMethod => Entity.PaymentMethodId;
    public string PaymentMethodName => Entity.PaymentMethodDescription ?? Entity.PaymentMethodId.ToString();
    public decimal Amount => Entity.Amount;
    public decimal Points => Entity.TalbemexPoint;
    public decimal BonusPoints => Entity.BonusPoint;
    /// <summary>Credited points: only a paid transaction has them.</summary>
    public decimal? ActualPoints => Status == 1 ? Entity.TalbemexPoint : null;
    public decimal? ActualBonusPoints => Status == 1 ? Entity.BonusPoint : null;
    public DateTime CreatedAt => Entity.LastModifiedAt;
    public bool IsPending => Status == 3 && !IsExpired;
    public bool IsExpired => Status == 3 && Entity.ExpiresAt is { } expires && expires <= DateTimeOffset.UtcNow;
    public string? RemainingTime => Entity.TimeRemaining;
    public string? PayUrl => Entity.PayUrl;
    public bool CanPay => IsPending && !string.IsNullOrEmpty(PayUrl);
    public bool CanExportInvoice => Status == 1;
    public bool IsInvoiceUnavailable => Status != 1;

    // Coupon history columns
    public string? Description => Entity.Details;
    public decimal CoinAmount => Entity.BonusPoint;
}
