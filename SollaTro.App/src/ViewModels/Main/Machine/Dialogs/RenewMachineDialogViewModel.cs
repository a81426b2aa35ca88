/*
 * Sends either a fixed-rental renewal or a fixed-rental create request for one machine, chosen by
 * the machine's FixedRental flag. It then maps the server's error code to a user message and
 * closes with whether the call succeeded. Initialize must run first: it stores the machine, primes
 * the cost calculator and refreshes IsRenewal. Confirm reads the period, unit and continue-running
 * choice from the calculator. On success it broadcasts machine-list and balance change messages so
 * other views can reload.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental.ExtraService;
using SollaTro.Core.Helper;
using Microsoft.Extensions.Logging;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// Single dialog driving both renewal (of an existing fixed-rental machine) and the
/// conversion from hourly to fixed rental, depending on the machine's current state.
/// </summary>
public sealed partial class RenewMachineDialogViewModel : DialogViewModelBase<RenewMachineDialogResult>
{
    private readonly IFixedRentalManager _fixedRentalManager;
    private readonly ISessionService _session;
    private readonly ILocalizationService _loc;

    /// <summary>
    /// Supplies Period, PeriodUnit and ContinueRunning for both request kinds; Initialize sets it
    /// up for this machine with credit enabled.
    /// </summary>
    public FixedRentalCostCalculatorViewModel Calculator { get; }

    [ObservableProperty]
    public partial Core.Dto.Content.Machine.MachineDto? Machine { get; set; }

    /// <summary>
    /// <c>true</c> when extending an already-fixed-rental machine; otherwise the
    /// machine is converted to fixed rental.
    /// </summary>
    public bool IsRenewal => Machine?.FixedRental ?? false;

    public RenewMachineDialogViewModel(
        IFixedRentalManager fixedRentalManager,
        ISessionService session,
        FixedRentalCostCalculatorViewModel calculator,
        ILocalizationService loc)
    {
        _fixedRentalManager = fixedRentalManager;
        _session = session;
        Calculator = calculator;
        _loc = loc;
    }

    public void Initialize(Core.Dto.Content.Machine.MachineDto machine)
    {
        Machine = machine;
        Calculator.Initialize(machine, disableCredit: false);
        // IsRenewal is computed from Machine, and the generated Machine setter does not raise it,
        // so without this line bindings would keep the previous machine's value.
        OnPropertyChanged(nameof(IsRenewal));
    }

    [RelayCommand]
    private async Task Confirm()
    {
        // Without a machine nothing is sent: the dialog stays open and IsBusy is left untouched.
        if (Machine is null) return;

        IsBusy = true;
        try
        {
            // Both branches fill the same fields and differ only in request type and manager
            // method. Task.Run moves the synchronous manager call off the calling thread, and a
            // missing access token is sent as an empty string.
            var ex = IsRenewal
                ? await Task.Run(() => _fixedRentalManager.FixedRentalRenewalMachine(new FixedRentalRenewalMachineRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build(),
                    ListMachineId = [Machine.Id],
                    Period = Calculator.Period,
                    PeriodUnit = Calculator.PeriodUnit,
                    ContinueRunning = Calculator.ContinueRunning
                }))
                : await Task.Run(() => _fixedRentalManager.FixedRentalCreate(new FixedRentalCreateRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build(),
                    ListMachineId = [Machine.Id],
                    Period = Calculator.Period,
                    PeriodUnit = Calculator.PeriodUnit,
                    ContinueRunning = Calculator.ContinueRunning
                }));

            var json = ExtractApiJson(ex);
            // A null body is reported as an unreachable server, and the dialog closes with a false
            // result instead of staying open for a retry.
            if (json is null)
            {
                await NotifyDialog(_loc["Machine.Common.ServerUnreachable"], DialogIcon.Error);
                Close(new RenewMachineDialogResult(false));
                return;
            }

            var response = JsonConvert.DeserializeObject<BaseResponse>(json);
            // A null deserialized response yields code 0, which is then matched like any other
            // code.
            var status = (FixedRentalStatus)(response?.ErrorCode ?? 0);

            switch (status)
            {
                case FixedRentalStatus.SUCCESS:
                    // The reply carries the period's new end date.
                    var endDate = (Newtonsoft.Json.Linq.JObject.Parse(json)["Data"] as Newtonsoft.Json.Linq.JObject)
                        ?.GetValue("endDate", StringComparison.OrdinalIgnoreCase)?.ToObject<DateTime?>();
                    // The end date is converted to local time and shown in the current culture's
                    // short date and time pattern.
                    await NotifyDialog(string.Format(_loc["Machine.Renew.SavedFormat"], endDate?.ToLocalTime().ToString("g")), DialogIcon.Success);
                    WeakReferenceMessenger.Default.Send(new MachineListChangedMessage());
                    WeakReferenceMessenger.Default.Send(new UserBalanceChangedMessage());
                    break;
                case FixedRentalStatus.BALANCE_NOT_ENOUGH:
                    await NotifyDialog(_loc["Machine.Common.RentalBalanceNotEnough"], DialogIcon.Error);
                    break;
                case FixedRentalStatus.MACHINE_NOT_AVAILABLE:
                    await NotifyDialog(_loc["Machine.Common.NotAvailable"], DialogIcon.Error);
                    break;
                case FixedRentalStatus.MACHINE_SHUDOWN_INPROGRESS:
                    await NotifyDialog(_loc["Machine.Common.ShutdownInProgress"], DialogIcon.Warning);
                    break;
                case FixedRentalStatus.MACHINE_NOT_READY:
                    await NotifyDialog(_loc["Machine.Common.NotReadyYet"], DialogIcon.Warning);
                    break;
                default:
                    await NotifyDialog(_loc["Machine.Renew.SaveFailed"], DialogIcon.Error);
                    break;
            }

            // Every path that reaches here closes the dialog, with true only for SUCCESS.
            Close(new RenewMachineDialogResult(status == FixedRentalStatus.SUCCESS));
        }
        finally
        {
            // If the manager call or parsing throws, Close is skipped, but IsBusy is still cleared
            // before the exception reaches the command.
            IsBusy = false;
        }
    }

    /// <summary>
    /// A null result tells the host the user cancelled, as opposed to a failed attempt, which
    /// closes with false.
    /// </summary>
    [RelayCommand]
    private void Cancel() => Close(null);
}
