/*
 * Lists the user's stakes one page at a time: RefreshAsync asks the staking manager for the
 * pager's current page in the chosen order, then fills Data and the pager's record count. The
 * pager is handed RefreshAsync, and a change of order and a successful unstake also call it.
 * Unstaking asks the server to end a stake, then announces a balance change and reloads the page.
 * A copy command puts any non-empty value on the clipboard.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Common;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests.StakingPoint;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Entity.Response.Staking;
using SollaTro.Core.Entity.Staking;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.StakingPoint;

/// <summary>The user's stakes, a page at a time, newest or oldest first; a running stake can be unstaked.</summary>
public sealed partial class HistoryStakingPointViewModel : ViewModelBase
{
    private readonly IStakingPointManager _staking;
    private readonly ISessionService _session;
    private readonly IClipboardService _clipboard;

    [ObservableProperty] private bool _loading;
    [ObservableProperty] private StakingHistoryEntity[] _data = [];

    /// <summary>True lists the oldest stake first.</summary>
    [ObservableProperty] private bool _isRenderIncrease;

    public HistoryStakingPointViewModel(IStakingPointManager staking, ISessionService session, IClipboardService clipboard)
    {
        _staking = staking;
        _session = session;
        _clipboard = clipboard;
        Paging = new PagingViewModel(RefreshAsync, 20);
    }

    public PagingViewModel Paging { get; }

    partial void OnIsRenderIncreaseChanged(bool value) => _ = RefreshAsync();

    [RelayCommand]
    public async Task RefreshAsync()
    {
        // Taken before the call so that a reply arriving after the session has changed can be
        // dropped.
        var generation = _session.Generation;
        Loading = true;
        try
        {
            // PageIndex is sent one below the pager's index, so pager page 3 goes out as 2.
            var request = new GetTransactionOfUserRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                PageIndex = Paging.PageIndex - 1,
                PageSize = Paging.PageSize,
                DirectionSort = IsRenderIncrease ? "ASC" : "DESC",
            };
            var result = await Task.Run(() => _staking.GetTransactionOfUser(request));
            // A reply from an older session, or one that cannot be read, leaves Data and the
            // record count unchanged.
            if (!_session.IsCurrent(generation) || TryDeserialize<GetStakingHistoryViewResponse>(ExtractApiJson(result))?.Data is not { } page)
                return;
            // A page with no Data list becomes an empty array.
            Data = [.. page.Data ?? []];
            // Without pagination info, the count falls back to the rows on this page, so 7 rows
            // give 7 records.
            Paging.TotalRecords = page.Pagination?.OutRowsNumber ?? Data.Length;
        }
        finally
        {
            Loading = false;
        }
    }

    [RelayCommand]
    private async Task CopyAsync(object? value)
    {
        // Null values and values whose text is empty are not copied.
        if (value?.ToString() is { Length: > 0 } text)
            await _clipboard.SetTextAsync(text);
    }

    /// <summary>Ends a running stake; the server gives its points back to the balance.</summary>
    [RelayCommand]
    private async Task ToUnstakeTimeAsync(StakingHistoryEntity? stake)
    {
        if (stake is null)
            return;
        var request = new UnstakeTransactionRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build(), TransId = stake.Id };
        var result = TryDeserialize<UnstakeTransactionResponse>(ExtractApiJson(await Task.Run(() => _staking.UnstakeTransaction(request))));
        if (result is not { Result: Core.Common.ExecutionResult.Status.Success })
        {
            // The server's message is shown first, then the localized text, then a fixed word.
            Notify(result?.Message ?? LocalizationService.Instance?["StakingPoint.Error.Failed"] ?? "Error", NotificationLevel.Error);
            return;
        }
        Notify(LocalizationService.Instance?["StakingPoint.Unstaked"] ?? "Unstaked.", NotificationLevel.Success);
        // Announces the balance change to any listener, since the returned points change the
        // balance.
        WeakReferenceMessenger.Default.Send(new UserBalanceChangedMessage());
        // Reloads the page so the ended stake shows its new state.
        await RefreshAsync();
    }
}
