/*
 * Backs the billing page. Activating the tab loads one history page and the spending totals in
 * parallel, and a sort toggle reloads the history. Paging receives LoadHistoryAsync as its loader.
 * Opening a charge fetches its invoice HTML for the web view. Downloading converts that HTML to
 * PDF through the export service, reusing the HTML already shown when it can. An unreadable
 * history or summary response leaves the previous values on screen.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.InvoiceExport;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Common;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Billing;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental.Billing;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Billing;

/// <summary>
/// The billing section: totals, the paged charge history (newest first unless sorted ascending), and
/// the invoice of one charge (shown in the web view, exported to PDF on download).
/// </summary>
public sealed partial class MenuBillingListViewModel : ViewModelBase, ITabLifecycle
{
    private readonly IBillingManager _billing;
    private readonly ISessionService _session;
    private readonly IInvoiceExportService _export;
    private readonly IClipboardService _clipboard;

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private int _totalCount;
    [ObservableProperty] private double _totalSpent;
    [ObservableProperty] private double _totalBonus;
    [ObservableProperty] private bool _isSortAscending;
    [ObservableProperty] private BillingHistoryDto? _selectedInvoice;
    [ObservableProperty] private string? _invoiceHtml;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsInvoiceVisible), nameof(IsInvoiceLoaded))]
    private bool _isShowDetailsScreen;

    /// <summary>Set while the invoice is fetched; the view clears it once the web view shows the document.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsInvoiceLoading), nameof(IsInvoiceLoaded))]
    private bool _isLoadingDetails;

    public MenuBillingListViewModel(IBillingManager billing, ISessionService session, IInvoiceExportService export, IClipboardService clipboard)
    {
        _billing = billing;
        _session = session;
        _export = export;
        _clipboard = clipboard;
        // The page size is 20 rows.
        Paging = new PagingViewModel(LoadHistoryAsync, 20);
    }

    public ObservableCollection<BillingHistoryDto> BillingHistories { get; } = [];

    public PagingViewModel Paging { get; }

    public bool IsInvoiceVisible => IsShowDetailsScreen;

    public bool IsInvoiceLoading => IsLoadingDetails;

    /// <summary>
    /// Both source flags notify this property, so it follows a change in either one.
    /// </summary>
    public bool IsInvoiceLoaded => IsShowDetailsScreen && !IsLoadingDetails;

    public void OnTabActivated() => _ = RefreshAsync();

    /// <summary>
    /// Any sort toggle reloads the current page at once with the new direction.
    /// </summary>
    partial void OnIsSortAscendingChanged(bool value) => _ = LoadHistoryAsync();

    [RelayCommand]
    private Task RefreshAsync() => Task.WhenAll(LoadHistoryAsync(), LoadSummaryAsync());

    public async Task LoadHistoryAsync()
    {
        // The session generation is captured before the call. If it changed while the request ran,
        // IsCurrent fails and the result is discarded.
        var generation = _session.Generation;
        IsLoading = true;
        try
        {
            // The request sends Paging.PageIndex - 1, so page 1 of Paging asks the API for index
            // 0.
            var request = new BillingHistoryViewRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                PageIndex = Paging.PageIndex - 1,
                PageSize = Paging.PageSize,
                DirectionSort = IsSortAscending ? "ASC" : "DESC",
                Type = BillingHistoryType.ALL,
                OrderBy = BillingHistoryOrderBy.CREATED_AT,
            };
            var result = await Task.Run(() => _billing.BillingHistoryView(request));
            if (!_session.IsCurrent(generation) || TryDeserialize<GetBillingHistoryViewResponse>(ExtractApiJson(result))?.Data is not { } page)
                return;
            // The list is replaced rather than appended, so each load shows exactly one page.
            BillingHistories.Clear();
            foreach (var item in page.Data ?? [])
                BillingHistories.Add(item);
            // Without paging info the total falls back to the rows received, so 7 rows give 7
            // total records.
            TotalCount = page.PagingItem?.OutRowsNumber ?? BillingHistories.Count;
            Paging.TotalRecords = TotalCount;
        }
        finally
        {
            IsLoading = false;
        }
    }

    private async Task LoadSummaryAsync()
    {
        // The totals come from the dashboard view and do not depend on the selected page or sort
        // order.
        var request = new BaseRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build() };
        var result = await Task.Run(() => _billing.BillingDashboardView(request));
        if (TryDeserialize<GetBillingDashboardViewResponse>(ExtractApiJson(result))?.Data is not { } summary)
            return;
        TotalSpent = summary.TotalMainBalanceCharge;
        TotalBonus = summary.TotalBonusBalanceCharge;
    }

    [RelayCommand]
    private async Task OpenBillingDetailAsync(BillingHistoryDto? item)
    {
        if (item is null)
            return;
        SelectedInvoice = item;
        InvoiceHtml = null;
        // Both flags are set before the fetch, so the details screen opens at once in its loading
        // state with the previous HTML cleared.
        IsLoadingDetails = true;
        IsShowDetailsScreen = true;
        var html = await FetchInvoiceAsync(item);
        // If another charge was opened or the invoice was closed while this fetch ran,
        // SelectedInvoice no longer refers to this item, and the stale HTML is dropped.
        if (!ReferenceEquals(SelectedInvoice, item))
            return;
        if (html is null)
        {
            // A failed fetch closes the details screen again and shows an error toast.
            IsShowDetailsScreen = false;
            IsLoadingDetails = false;
            Notify(LocalizationService.Instance?["BillingInvoiceUnavailable"] ?? "BillingInvoiceUnavailable", NotificationLevel.Error);
            return;
        }
        InvoiceHtml = html;
    }

    [RelayCommand]
    private void CloseInvoice()
    {
        IsShowDetailsScreen = false;
        IsLoadingDetails = false;
        SelectedInvoice = null;
        InvoiceHtml = null;
    }

    /// <summary>The invoice as a PDF (wkhtmltopdf or a headless browser), opened in the system viewer.</summary>
    [RelayCommand]
    private async Task DownloadInvoiceAsync(BillingHistoryDto? item)
    {
        // Without an argument the open invoice is downloaded; with neither, nothing happens.
        item ??= SelectedInvoice;
        if (item is null)
            return;
        IsLoading = true;
        try
        {
            // The shown HTML is reused only when the item is the open invoice and its HTML has
            // arrived; otherwise it is fetched again.
            var html = ReferenceEquals(item, SelectedInvoice) && InvoiceHtml is { } shown ? shown : await FetchInvoiceAsync(item);
            var pdf = html is null ? null : await _export.ConvertToPdfAsync(html);
            // The error toast appears in three cases: the HTML can't be fetched, the conversion
            // gives null, or the viewer can't open the file. The file name uses the charge code,
            // else its id, so code X1 gives invoice-X1.pdf.
            if (pdf is null || !await _export.OpenAsync(pdf, $"invoice-{item.Code ?? item.Id}.pdf"))
                Notify(LocalizationService.Instance?["BillingInvoiceExportFailed"] ?? "BillingInvoiceExportFailed", NotificationLevel.Error);
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task CopyReferenceAsync(string? code)
    {
        // A null or empty code is ignored and the clipboard is left unchanged.
        if (!string.IsNullOrEmpty(code))
            await _clipboard.SetTextAsync(code);
    }

    private async Task<string?> FetchInvoiceAsync(BillingHistoryDto item)
    {
        var request = new DownloadInvoiceRequest
        {
            AccessToken = _session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            Id = item.Id,
        };
        var result = await Task.Run(() => _billing.DownloadInvoice(request));
        var response = TryDeserialize<DownloadInvoiceResponse>(ExtractApiJson(result));
        // Only a Success result with non-empty HTML counts. Anything else, an unreadable response
        // included, gives null.
        return response is { Result: Core.Common.ExecutionResult.Status.Success } && !string.IsNullOrEmpty(response.Data) ? response.Data : null;
    }
}
