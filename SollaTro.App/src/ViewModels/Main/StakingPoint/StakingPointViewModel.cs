/*
 * Loads the open staking campaign, the offered periods and the user's balance, and stakes an
 * amount after it passes validation and a summary dialog is confirmed. LoadAsync fills _campaign
 * and WalletOptions. LoadBalanceAsync keeps _balance, which SetAmount, SetMaxAmount and the amount
 * check in CreateStakeAsync all read. The constructor registers this instance for
 * UserBalanceChangedMessage, so a balance change sent anywhere reloads the balance on the UI
 * thread. After a successful stake, CreateStakeAsync sends that message itself and then refreshes
 * the stakes list held in StakesContent.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Main.StakingPoint.Dialogs;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.User;
using SollaTro.Core.Entity.Public;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.StakingPoint;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Entity.Response.Staking;
using SollaTro.Core.Entity.Staking;
using SollaTro.Core.Enums.Staking;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.StakingPoint;

/// <summary>
/// The staking section: points from the balance are staked for one of the offered periods (each
/// with its yearly rate) in the open campaign, after a summary is confirmed; the stakes are listed below.
/// </summary>
public sealed partial class StakingPointViewModel : ViewModelBase, ITabLifecycle, IRecipient<UserBalanceChangedMessage>
{
    private readonly IStakingPointManager _staking;
    private readonly IUserManager _users;
    private readonly ISessionService _session;
    private readonly IDialogService _dialogs;
    /// <summary>
    /// The first campaign not marked Deleted from the last load; null when none came back, which
    /// blocks staking in CreateStakeAsync.
    /// </summary>
    private StakeCampaign? _campaign;
    /// <summary>
    /// Last balance read from the user information call; it keeps its previous value, initially 0,
    /// when that call yields no data.
    /// </summary>
    private decimal _balance;

    /// <summary>
    /// Yearly rate of the chosen period, kept in step by OnSelectedWalletOptionChanged; 0 when
    /// nothing is selected.
    /// </summary>
    [ObservableProperty] private double _apr;
    [ObservableProperty] private decimal? _amount;
    [ObservableProperty] private ComboboxEntity? _selectedWalletOption;
    [ObservableProperty] private bool _agreedToStake;

    /// <summary>
    /// Holds the first failing check of CreateStakeAsync, or null when all pass;
    /// HasValidationErrors is raised along with it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasValidationErrors))]
    private string? _validationSummary;

    public StakingPointViewModel(IStakingPointManager staking, IUserManager users, ISessionService session, IDialogService dialogs, HistoryStakingPointViewModel history)
    {
        _staking = staking;
        _users = users;
        _session = session;
        _dialogs = dialogs;
        StakesContent = history;
        // Registration goes through IRecipient, so balance changes sent from elsewhere reach
        // Receive; the messenger holds this instance weakly.
        WeakReferenceMessenger.Default.Register(this);
    }

    /// <summary>The balance changed (an unstake, a payment): shares and the amount check follow it.</summary>
    public void Receive(UserBalanceChangedMessage message) => Dispatcher.UIThread.Post(() => _ = LoadBalanceAsync());

    /// <summary>The offered periods: Name, yearly rate in NumberDouble, months in Number.</summary>
    public ObservableCollection<ComboboxEntity> WalletOptions { get; } = [];

    public HistoryStakingPointViewModel StakesContent { get; }

    public bool HasValidationErrors => !string.IsNullOrEmpty(ValidationSummary);

    public void OnTabActivated() => _ = LoadAsync();

    partial void OnSelectedWalletOptionChanged(ComboboxEntity? value) => Apr = value?.NumberDouble ?? 0;

    public async Task LoadAsync()
    {
        // The session generation is captured before the awaits, so results that arrive after the
        // session has moved on are dropped at the IsCurrent check.
        var generation = _session.Generation;
        var token = _session.AccessToken ?? string.Empty;
        var device = DeviceInformationBuilder.Build();
        // The campaign call and the policy call run one after the other on the thread pool,
        // sharing one token and one device description.
        var campaigns = await Task.Run(() => _staking.GetActiveCampaign(new BaseRequest { AccessToken = token, DeviceInformation = device }));
        var policies = await Task.Run(() => _staking.GetActivePolicy(new GetActivePolicyRequest { AccessToken = token, DeviceInformation = device }));
        await LoadBalanceAsync();
        if (!_session.IsCurrent(generation))
            return;
        // A null or unreadable response, or a list holding only deleted campaigns, leaves
        // _campaign null.
        _campaign = TryDeserialize<StakeCampaignResponse>(ExtractApiJson(campaigns))?.Data?.FirstOrDefault(c => !c.Deleted);
        var months = LocalizationService.Instance?["MONTHS"] ?? "months";
        WalletOptions.Clear();
        // The list is rebuilt on each load; a policy with NumberOfMonth 6 and InterestRate 8.5
        // becomes an entry named "6 months" with NumberDouble 8.5 and Number 6.
        foreach (var policy in TryDeserialize<StakeGetActivePolicyResponse>(ExtractApiJson(policies))?.Data ?? [])
            WalletOptions.Add(new ComboboxEntity($"{policy.NumberOfMonth} {months}", policy.InterestRate, policy.NumberOfMonth));
        // Selecting the first entry sets Apr through OnSelectedWalletOptionChanged; an empty list
        // leaves the selection null and Apr at 0.
        SelectedWalletOption = WalletOptions.FirstOrDefault();
        await StakesContent.RefreshAsync();
    }

    private async Task LoadBalanceAsync()
    {
        // Reads the session token at call time, not from a snapshot, so it also serves Receive
        // outside LoadAsync.
        var me = await Task.Run(() => _users.HandleUserInformation(new UserInformationRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build() }));
        // Only a response that carries data updates _balance; otherwise the previous balance
        // stays.
        if (TryDeserialize<UserInformationResponse>(ExtractApiJson(me))?.Data is { } entity)
            _balance = (decimal)UserInformationDto.Map(entity).Balance;
    }

    /// <summary>A share of the balance, in whole points.</summary>
    [RelayCommand]
    private void SetAmount(string percent) =>
        Amount = Math.Floor(_balance * decimal.Parse(percent, CultureInfo.InvariantCulture) / 100);

    /// <summary>
    /// Whole points only, as in SetAmount: a balance of 1250.75 fills 1250 here, while
    /// SetAmount("25") fills floor(312.6875) = 312.
    /// </summary>
    [RelayCommand]
    private void SetMaxAmount() => Amount = Math.Floor(_balance);

    /// <summary>
    /// Checks the form, shows the summary, and on confirmation stakes the amount; the server takes
    /// it from the balance.
    /// </summary>
    [RelayCommand]
    private async Task CreateStakeAsync()
    {
        // LocalizationService.Instance may be null, so each message below falls back to null or a
        // literal.
        var loc = LocalizationService.Instance;
        var amount = Amount ?? 0;
        // The checks run in order and only the first failure is shown: no campaign, then no
        // period, then the amount, then the agreement. For example, with a minimum of 100 and a
        // balance of 1250, an amount of 50 fails and the message is formatted with 100 and 1250. A
        // minimum of 0 is shown as 1, since the amount must also be above zero.
        ValidationSummary = _campaign is null ? loc?["StakingPoint.Error.NoCampaign"]
            : SelectedWalletOption is null ? loc?["StakingPoint.Error.Package"]
            : amount <= 0 || amount < _campaign.MinimumAmount || amount > _balance
                ? string.Format(CultureInfo.CurrentCulture, loc?["StakingPoint.Error.Amount"] ?? "{0} {1}", Math.Max(1, _campaign.MinimumAmount), _balance)
            : !AgreedToStake ? loc?["StakingPoint.Error.Agree"]
            : null;
        // When every check passes, ValidationSummary was set to null above, so an earlier error
        // disappears on a valid retry.
        if (HasValidationErrors)
            return;
        // Cannot be null here, because the period check above passed.
        var option = SelectedWalletOption!;
        // The summary gets the amount, the period name, its months and its rate; a false result
        // ends the command without any request.
        var summary = new PopupSummaryStakingPointDialogViewModel(amount, option.Name, option.Number, option.NumberDouble);
        if (!await _dialogs.ShowAsync(summary))
            return;
        // Period stakes use StakingType.LimitTime, with StakingTime set to the policy's months.
        var request = new StakeTransactionRequest
        {
            AccessToken = _session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            CampaignId = _campaign!.Id,
            TypeOfStaking = StakingType.LimitTime,
            StakingTime = option.Number,
            Amount = amount,
            UserId = _session.UserId,
        };
        // A null response, or any status other than Success, counts as a failure; the server's
        // message is shown when one came back.
        var result = TryDeserialize<StakeTransactionResponse>(ExtractApiJson(await Task.Run(() => _staking.StakeTransaction(request))));
        if (result is not { Result: Core.Common.ExecutionResult.Status.Success })
        {
            Notify(result?.Message ?? loc?["StakingPoint.Error.Failed"] ?? "Error", NotificationLevel.Error);
            return;
        }
        Notify(loc?["StakingPoint.Staked"] ?? "Staked.", NotificationLevel.Success);
        // The form is reset only after success, so a failed request keeps what the user entered.
        Amount = null;
        AgreedToStake = false;
        // Other recipients reload their balance from this message; this view also reloads it
        // directly before refreshing the stakes list.
        WeakReferenceMessenger.Default.Send(new UserBalanceChangedMessage());
        await LoadBalanceAsync();
        await StakesContent.RefreshAsync();
    }
}
