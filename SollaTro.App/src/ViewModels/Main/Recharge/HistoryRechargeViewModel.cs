/*
 * Lists the user's recharge payments one server page at a time, filtered by outcome and ordered by
 * last update, and switches between that list and an invoice view for a chosen row. A change of
 * filter, sort direction or page and a realtime balance message all go through LoadHistoryAsync,
 * which discards results from an earlier session generation. After a load, a one-second timer
 * advances the pay links of pending rows and stops itself once none remain pending.
 * ViewDetailAsync fetches a row's invoice HTML, which DownloadInvoiceAsync converts to PDF and
 * opens.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Avalonia.Threading;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.InvoiceExport;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Common;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental.Transaction;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Recharge;

/// <summary>
/// The recharge history tab: the user's payments (filtered by outcome, newest first unless sorted
/// ascending), paying an incomplete one again through its gateway page, and the invoice of a paid one.
/// </summary>
public sealed partial class HistoryRechargeViewModel : ViewModelBase, IRecipient<UserBalanceChangedMessage>
{
    /// <summary>
    /// Ticks on the UI dispatcher; LoadHistoryAsync starts it only when some row is pending.
    /// </summary>
    private readonly DispatcherTimer _countdown = new() { Interval = TimeSpan.FromSeconds(1) };
    private readonly ITransactionManager _transactions;
    private readonly ISessionService _session;
    private readonly IInvoiceExportService _export;
    private readonly IClipboardService _clipboard;

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private string? _invoiceHtml;
    [ObservableProperty] private TransactionRowViewModel? _selectedTransaction;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsSortDescending))]
    private bool _isSortAscending;

    [ObservableProperty] private StatusFilter _selectedStatusFilter;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsHistoryVisible), nameof(IsInvoiceVisible), nameof(IsWebviewVisible), nameof(IsInvoiceLoaded))]
    private bool _isShowInvoiceScreen;

    public HistoryRechargeViewModel(ITransactionManager transactions, ISessionService session, IInvoiceExportService export, IClipboardService clipboard)
    {
        _transactions = transactions;
        _session = session;
        _export = export;
        _clipboard = clipboard;
        StatusFilters =
        [
            new(TransactionRechargeType.ALL, "Recharge.History.FilterAll"),
            new(TransactionRechargeType.SUCCESS, "Recharge.History.FilterSuccess"),
            new(TransactionRechargeType.UNSUCCESSFUL, "Recharge.History.FilterUnsuccessful"),
        ];
        // Assigning the backing field rather than the property skips
        // OnSelectedStatusFilterChanged, so constructing the view model starts no load. This must
        // follow StatusFilters, whose first entry (All) is the default.
        _selectedStatusFilter = StatusFilters[0];
        Paging = new PagingViewModel(LoadHistoryAsync, 20);
        // Each second the pending rows count down; it stops once none is left to pay.
        _countdown.Tick += (_, _) =>
        {
            var now = DateTimeOffset.UtcNow;
            // Count calls RefreshPayLink on every row instead of stopping at the first hit, so
            // each pending row is updated. A count of zero means no row still needs payment.
            if (Transactions.Count(t => t.Entity.RefreshPayLink(now)) == 0)
                _countdown.Stop();
        };
        // The weak-reference messenger does not keep this view model alive.
        WeakReferenceMessenger.Default.Register(this);
    }

    /// <summary>A realtime balance change (a payment settled on the server): the list reloads.</summary>
    public void Receive(UserBalanceChangedMessage message) => Dispatcher.UIThread.Post(() => _ = LoadHistoryAsync());

    public sealed record StatusFilter(TransactionRechargeType Type, string Key)
    {
        public string DisplayName => LocalizationService.Instance?[Key] ?? Key;
    }

    public IReadOnlyList<StatusFilter> StatusFilters { get; }

    public ObservableCollection<TransactionRowViewModel> Transactions { get; } = [];

    public PagingViewModel Paging { get; }

    /// <summary>
    /// Two-way alias of IsSortAscending for the view; setting either one reloads through
    /// OnIsSortAscendingChanged.
    /// </summary>
    public bool IsSortDescending
    {
        get => !IsSortAscending;
        set => IsSortAscending = !value;
    }

    public bool IsHistoryVisible => !IsShowInvoiceScreen;
    public bool IsVatRequestVisible => false;
    public bool IsInvoiceVisible => IsShowInvoiceScreen;
    public bool IsWebviewVisible => IsShowInvoiceScreen && InvoiceHtml is not null;
    public bool IsInvoiceLoaded => IsWebviewVisible;
    public bool IsInvoiceUnavailable => IsShowInvoiceScreen && InvoiceHtml is null && !IsLoading;

    /// <summary>
    /// These three also depend on InvoiceHtml, and the IsShowInvoiceScreen notification list does
    /// not cover IsInvoiceUnavailable.
    /// </summary>
    partial void OnInvoiceHtmlChanged(string? value)
    {
        OnPropertyChanged(nameof(IsWebviewVisible));
        OnPropertyChanged(nameof(IsInvoiceLoaded));
        OnPropertyChanged(nameof(IsInvoiceUnavailable));
    }

    /// <summary>
    /// Changing the sort or the filter reloads the current page at once; the returned task is not
    /// awaited.
    /// </summary>
    partial void OnIsSortAscendingChanged(bool value) => _ = LoadHistoryAsync();

    partial void OnSelectedStatusFilterChanged(StatusFilter value) => _ = LoadHistoryAsync();

    [RelayCommand]
    private Task RefreshAsync() => LoadHistoryAsync();

    public async Task LoadHistoryAsync()
    {
        var generation = _session.Generation;
        IsLoading = true;
        try
        {
            var request = new TransactionRechargeHistoryViewRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                QuerySearch = string.Empty,
                PageIndex = Paging.PageIndex - 1,
                PageSize = Paging.PageSize,
                DirectionSort = IsSortAscending ? "ASC" : "DESC",
                Type = SelectedStatusFilter.Type,
                OrderBy = TransactionRechargeOrderBy.LAST_UPDATED,
            };
            var result = await Task.Run(() => _transactions.TransactionRechargeHistoryView(request));
            // A result for a session generation that is no longer current, or a response that does
            // not parse, leaves the shown rows untouched.
            if (!_session.IsCurrent(generation) || TryDeserialize<GetCouponHistoryViewResponse>(ExtractApiJson(result))?.Data is not { } page)
                return;
            Transactions.Clear();
            foreach (var item in page.Data ?? [])
            {
                // Each row's pay link is updated before the row is wrapped, so a pending row is
                // current from the start instead of after the first tick.
                item.RefreshPayLink(DateTimeOffset.UtcNow);
                Transactions.Add(new TransactionRowViewModel(item));
            }
            Paging.TotalRecords = page.PagingItem?.OutRowsNumber ?? Transactions.Count;
            if (Transactions.Any(t => t.IsPending))
                _countdown.Start();
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>A notification about a transaction: its invoice, from the history tab.</summary>
    public async Task OpenFromBellAsync(string transactionCode)
    {
        await LoadHistoryAsync();
        // Only the reloaded page is searched, on either identifier; a code that is not on that
        // page opens nothing.
        var row = Transactions.FirstOrDefault(t => t.TransactionId == transactionCode || t.Id == transactionCode);
        if (row is not null)
            await ViewDetailAsync(row);
    }

    /// <summary>Opens the gateway page of an incomplete payment again; the payment stays unpaid until the gateway settles it.</summary>
    [RelayCommand]
    private void Pay(TransactionRowViewModel? row)
    {
        // Nothing opens unless the row can still be paid and has a link.
        if (row is { CanPay: true, PayUrl: { } url })
            OpenUrl(url);
    }

    [RelayCommand]
    private async Task ViewDetailAsync(TransactionRowViewModel? row)
    {
        if (row is null)
            return;
        SelectedTransaction = row;
        // Cleared first so the previous row's invoice is not shown while this one is fetched. It
        // stays null when the row has no exportable invoice.
        InvoiceHtml = null;
        IsShowInvoiceScreen = true;
        if (row.CanExportInvoice)
            InvoiceHtml = await FetchInvoiceAsync(row);
        // Raised here because no change notification fires when InvoiceHtml stays null, and the
        // IsShowInvoiceScreen change does not include this property.
        OnPropertyChanged(nameof(IsInvoiceUnavailable));
    }

    [RelayCommand]
    private Task ExportInvoiceAsync(TransactionRowViewModel? row) => ViewDetailAsync(row);

    [RelayCommand]
    private void CloseInvoice()
    {
        IsShowInvoiceScreen = false;
        SelectedTransaction = null;
        InvoiceHtml = null;
    }

    [RelayCommand]
    private void BackToHistory() => CloseInvoice();

    [RelayCommand]
    private async Task DownloadInvoiceAsync()
    {
        // A download needs both a selected row and its fetched HTML; otherwise the command does
        // nothing.
        if (SelectedTransaction is not { } row || InvoiceHtml is not { } html)
            return;
        var pdf = await _export.ConvertToPdfAsync(html);
        // A failed PDF conversion (null) and a failed open report the same error. The file is
        // named after TransactionId, or after Id when that is null.
        if (pdf is null || !await _export.OpenAsync(pdf, $"invoice-{row.TransactionId ?? row.Id}.pdf"))
            Notify(LocalizationService.Instance?["BillingInvoiceExportFailed"] ?? "BillingInvoiceExportFailed", NotificationLevel.Error);
    }

    [RelayCommand]
    private async Task CopyTransactionIdAsync(string? id)
    {
        if (!string.IsNullOrEmpty(id))
            await _clipboard.SetTextAsync(id);
    }

    private async Task<string?> FetchInvoiceAsync(TransactionRowViewModel row)
    {
        // The request prefers Id over TransactionId, the reverse of the file-name order in
        // DownloadInvoiceAsync.
        var request = new DownloadInvoiceRequest
        {
            AccessToken = _session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            Id = row.Id ?? row.TransactionId ?? string.Empty,
        };
        var result = await Task.Run(() => _transactions.DownloadInvoice(request));
        var response = TryDeserialize<DownloadInvoiceResponse>(ExtractApiJson(result));
        // A non-success result, an unparsable response or an empty body yields null, which leaves
        // the invoice screen in its unavailable state.
        return response is { Result: Core.Common.ExecutionResult.Status.Success } && !string.IsNullOrEmpty(response.Data) ? response.Data : null;
    }
}
