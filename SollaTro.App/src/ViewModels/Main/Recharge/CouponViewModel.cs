/*
 * Redeems a coupon code and pages through the coupons already redeemed. RedeemAsync sends the
 * trimmed code with the desktop AppCode and reports the server's answer as a notification. On
 * success it clears the input and calls LoadHistoryAsync, which is also the pager's loader.
 * LoadHistoryAsync captures the session generation before its request and drops the response if
 * the session has moved on, so one user's history never fills another's list.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Common;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Recharge;

/// <summary>The coupon tab: redeeming a coupon code (the server applies or refuses it) and the coupons redeemed so far.</summary>
public sealed partial class CouponViewModel : ViewModelBase
{
    /// <summary>The application code the server expects with a coupon redeemed from the desktop client.</summary>
    public const string AppCode = "DESKTOP";

    private readonly IPaymentManager _payments;
    private readonly ITransactionManager _transactions;
    private readonly ISessionService _session;
    private readonly IClipboardService _clipboard;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RedeemCommand))]
    private string? _couponCode;

    public CouponViewModel(IPaymentManager payments, ITransactionManager transactions, ISessionService session, IClipboardService clipboard)
    {
        _payments = payments;
        _transactions = transactions;
        _session = session;
        _clipboard = clipboard;
        // LoadHistoryAsync is handed to the pager as its loader, with 20 rows per page.
        Paging = new PagingViewModel(LoadHistoryAsync, 20);
    }

    public ObservableCollection<TransactionRowViewModel> Transactions { get; } = [];

    public PagingViewModel Paging { get; }

    /// <summary>True when the server applied the coupon; otherwise its refusal is shown.</summary>
    [RelayCommand(CanExecute = nameof(CanRedeem))]
    public async Task<bool> RedeemAsync()
    {
        var loc = LocalizationService.Instance;
        // Reset in the finally block, so an exception from the request or parsing does not leave
        // IsBusy set.
        IsBusy = true;
        try
        {
            // CanRedeem only enables the command for a non-blank code, so CouponCode is not null
            // here; trimming drops spaces around a pasted code.
            var request = new ApplyCouponRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build(), CouponCode = CouponCode!.Trim(), AppCode = AppCode };
            var result = await Task.Run(() => _payments.ApplyCoupon(request));
            var response = TryDeserialize<ApplyCouponResponse>(ExtractApiJson(result));
            // A missing or unparsable response counts as refused, the same as a non-success
            // result; each message falls back to its key when no localization service exists.
            if (response is not { Result: Core.Common.ExecutionResult.Status.Success })
            {
                Notify(loc?["Recharge.Coupon.Refused"] ?? "Recharge.Coupon.Refused", NotificationLevel.Error);
                return false;
            }
            Notify(loc?["Recharge.Coupon.Applied"] ?? "Recharge.Coupon.Applied", NotificationLevel.Success);
            // Clearing the code also disables RedeemCommand through NotifyCanExecuteChangedFor
            // until a new code is typed.
            CouponCode = null;
            await LoadHistoryAsync();
            return true;
        }
        finally
        {
            IsBusy = false;
        }
    }

    private bool CanRedeem() => !string.IsNullOrWhiteSpace(CouponCode);

    public async Task LoadHistoryAsync()
    {
        var generation = _session.Generation;
        // The pager counts pages from 1 while the request takes a zero-based index: page 1 is sent
        // as 0, page 3 as 2. Rows come newest first (DESC).
        var request = new TransactionCouponHistoryViewRequest
        {
            AccessToken = _session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            QuerySearch = string.Empty,
            PageIndex = Paging.PageIndex - 1,
            PageSize = Paging.PageSize,
            DirectionSort = "DESC",
        };
        var result = await Task.Run(() => _transactions.TransactionCouponHistoryView(request));
        if (!_session.IsCurrent(generation) || TryDeserialize<GetCouponHistoryViewResponse>(ExtractApiJson(result))?.Data is not { } page)
            return;
        Transactions.Clear();
        foreach (var item in page.Data ?? [])
            Transactions.Add(new TransactionRowViewModel(item));
        // Without paging data the total falls back to the rows on this page; for example, 7 rows
        // give TotalRecords 7.
        Paging.TotalRecords = page.PagingItem?.OutRowsNumber ?? Transactions.Count;
    }

    [RelayCommand]
    private async Task CopyAsync(string? text)
    {
        if (!string.IsNullOrEmpty(text))
            await _clipboard.SetTextAsync(text);
    }
}
