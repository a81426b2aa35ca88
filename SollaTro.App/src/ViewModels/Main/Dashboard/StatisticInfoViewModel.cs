/*
 * Shows the dashboard's usage totals from the billing summary, fetched on a worker thread each
 * time the tab is activated. An answer that arrives after the session changed, cannot be extracted
 * or holds no data is ignored. In those cases the previous totals stay on screen.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Dashboard;

/// <summary>The dashboard's usage totals, from the billing summary.</summary>
public sealed partial class StatisticInfoViewModel : ViewModelBase
{
    private readonly IBillingManager _billingManager;
    private readonly ISessionService _session;

    [ObservableProperty] private string _totalDuration = "0";
    [ObservableProperty] private double _totalMainBalanceCharge;
    [ObservableProperty] private double _totalBonusBalanceCharge;

    public StatisticInfoViewModel(IBillingManager billingManager, ISessionService session)
    {
        _billingManager = billingManager;
        _session = session;
    }

    public void OnTabActivated() => _ = RefreshAsync();

    private async Task RefreshAsync()
    {
        var generation = _session.Generation;
        var request = new BaseRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build() };
        var result = await Task.Run(() => _billingManager.BillingDashboardView(request));
        // The generation is read before the call and checked after it, so a late answer from an
        // earlier session is discarded.
        if (!_session.IsCurrent(generation) || ExtractApiJson(result) is not { } json)
            return;
        var data = JsonConvert.DeserializeObject<GetBillingDashboardViewResponse>(json)?.Data;
        if (data is null)
            return;
        // All three totals are set together from one answer, so the card never mixes values from
        // two refreshes.
        TotalDuration = data.TotalDuration;
        TotalMainBalanceCharge = data.TotalMainBalanceCharge;
        TotalBonusBalanceCharge = data.TotalBonusBalanceCharge;
    }
}
