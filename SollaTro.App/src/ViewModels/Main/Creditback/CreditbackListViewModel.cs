/*
 * Loads and shows the user's creditback: a total from one server call and a paged history from
 * another. Each call runs on a worker thread. Its JSON answer is read through the base class
 * helpers ExtractApiJson and TryDeserialize. Activating the tab or running the refresh command
 * reloads the total first and then the current history page. The paging control reloads only the
 * history through LoadHistoryAsync.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Common;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.Creditback;
using SollaTro.Core.Entity.Response.Creditback;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Creditback;

/// <summary>The creditback section: the points given back so far and the history of each give-back.</summary>
public sealed partial class CreditbackListViewModel : ViewModelBase, ITabLifecycle
{
    private readonly ICreditbackManager _creditback;
    private readonly ISessionService _session;
    private readonly IClipboardService _clipboard;

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private decimal _totalCreditback;

    public CreditbackListViewModel(ICreditbackManager creditback, ISessionService session, IClipboardService clipboard)
    {
        _creditback = creditback;
        _session = session;
        _clipboard = clipboard;
        // Paging gets LoadHistoryAsync as its loader and a page size of 20, so a page change
        // reloads only the history, not the total.
        Paging = new PagingViewModel(LoadHistoryAsync, 20);
    }

    public ObservableCollection<CreditbackHistory> CreditbackHistories { get; } = [];

    public PagingViewModel Paging { get; }

    /// <summary>
    /// The task is discarded, so the tab switch does not wait for the server calls.
    /// </summary>
    public void OnTabActivated() => _ = RefreshAsync();

    [RelayCommand]
    private async Task RefreshAsync()
    {
        var request = new BaseRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build() };
        var total = await Task.Run(() => _creditback.GetTotalCreditbackAmount(request));
        // If the total's answer cannot be read, TotalCreditback keeps its last value and the
        // history still loads.
        if (TryDeserialize<CreditbackTotalPointBackResponse>(ExtractApiJson(total)) is { } response)
            TotalCreditback = response.Data;
        await LoadHistoryAsync();
    }

    public async Task LoadHistoryAsync()
    {
        // Read before the call, so a result that comes back after the session changed can be told
        // apart and dropped.
        var generation = _session.Generation;
        IsLoading = true;
        try
        {
            var request = new CreditbackHistoryViewRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                Pagination = new CreditbackHistoryViewPagination { PageIndex = Paging.PageIndex - 1, PageSize = Paging.PageSize },
            };
            var result = await Task.Run(() => _creditback.CreditbackHistoryView(request));
            // On a stale session or an unreadable answer the old rows stay on screen; the finally
            // block still clears IsLoading.
            if (!_session.IsCurrent(generation) || TryDeserialize<CreditbackHistoryViewResponse>(ExtractApiJson(result))?.Data is not { } page)
                return;
            // The page replaces the rows rather than adding to them, and a null Data list leaves
            // the collection empty.
            CreditbackHistories.Clear();
            foreach (var item in page.Data ?? [])
                CreditbackHistories.Add(item);
            // Without paging info the total falls back to the rows just shown, so 7 rows give 7
            // records and a single page.
            Paging.TotalRecords = page.PagingItem?.OutRowsNumber ?? CreditbackHistories.Count;
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task CopyAsync(string? text)
    {
        // A null or empty value leaves the clipboard untouched.
        if (!string.IsNullOrEmpty(text))
            await _clipboard.SetTextAsync(text);
    }
}
