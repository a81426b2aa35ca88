/*
 * Loads the 15 most recent billing history entries, newest first by creation time, into a bindable
 * list for the dashboard. The first load runs at construction and shows the spinner. Later loads
 * run silently each time the tab is activated. After ClearForSignOut, the next load shows the
 * spinner once. A reply is dropped when the session generation changes while the request is in
 * flight, so an earlier session's data never fills the list.
 */
namespace SollaTro.App.ViewModels.Main.Dashboard;

using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Billing;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental.Billing;
using SollaTro.Core.Helper;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

public sealed partial class HistoryViewModel : ViewModelBase
{
    private readonly IBillingManager _billingManager;
    private readonly ISessionService _session;
    private readonly IServiceProvider _services;

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _isEmptyList;
    /// <summary>
    /// ClearForSignOut sets this flag so the next load shows the spinner even when called silently.
    /// Refresh clears it again on that load.
    /// </summary>
    private bool _showLoadingOnce;

    public ObservableCollection<BillingHistoryDto> HistoryUseList { get; } = new();

    public HistoryViewModel(IBillingManager billingManager, ISessionService session, IServiceProvider services)
    {
        _billingManager = billingManager;
        _session = session;
        _services = services;
        _ = Refresh(false);
    }

    public void OnTabActivated() => _ = Refresh(true);

    public void ClearForSignOut()
    {
        HistoryUseList.Clear();
        IsLoading = true;
        IsEmptyList = false;
        _showLoadingOnce = true;
    }

    private async Task Refresh(bool silent)
    {
        if (_showLoadingOnce)
        {
            silent = false;
            _showLoadingOnce = false;
        }

        // The generation is captured before the request. If the session no longer reports it as
        // current afterwards, the reply is discarded and the list keeps its old contents.
        var generation = _session.Generation;
        if (!silent)
        {
            IsLoading = true;
        }

        try
        {
            var request = new BillingHistoryViewRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                PageIndex = 0,
                PageSize = 15,
                DirectionSort = "DESC",
                Type = BillingHistoryType.ALL,
                OrderBy = BillingHistoryOrderBy.CREATED_AT,
            };

            // The manager call runs through Task.Run so the wait happens off the calling UI
            // thread.
            var result = await Task.Run(() => _billingManager.BillingHistoryView(request));
            if (!_session.IsCurrent(generation) || ExtractApiJson(result) is not { } json)
            {
                return;
            }

            // If the body, Data or the inner list is missing, items is null. The list is then
            // cleared and left empty, which shows the empty state.
            var items = JsonConvert.DeserializeObject<GetBillingHistoryViewResponse>(json)?.Data?.Data;
            HistoryUseList.Clear();
            if (items != null)
            {
                foreach (var item in items)
                {
                    HistoryUseList.Add(item);
                }
            }
        }
        finally
        {
            if (!silent)
            {
                IsLoading = false;
            }

            // This also runs after the early return above. The empty message appears only once
            // loading has ended, so a silent refresh during a visible load leaves it hidden.
            IsEmptyList = HistoryUseList.Count == 0 && !IsLoading;
        }
    }

    [RelayCommand]
    private void Billing() => _services.GetRequiredService<IMainNavigator>().ShowTab("billing");
}
