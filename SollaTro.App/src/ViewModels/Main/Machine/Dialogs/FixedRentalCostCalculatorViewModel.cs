using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Enums.Rental;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// The period part of the fixed-rental dialogs: which period, how many of it, and whether the
/// machine keeps running (hourly) once the period ends. The renew dialog sends these values.
/// </summary>
public sealed partial class FixedRentalCostCalculatorViewModel : ViewModelBase
{
    public static IReadOnlyList<PeriodOption> PeriodOptions { get; } =
    [
        new(Period.DAY, "Machine.Renew.PeriodDay"),
        new(Period.WEEK, "Machine.Renew.PeriodWeek"),
        new(Period.MONTH, "Machine.Renew.PeriodMonth"),
    ];

    [ObservableProperty] private MachineDto? _machine;
    [ObservableProperty] private Period _period = Period.DAY;
    [ObservableProperty] private int _periodUnit = 1;
    [ObservableProperty] private bool _continueRunning;
    [ObservableProperty] private bool _disableCredit;

    public void Initialize(MachineDto machine, bool disableCredit)
    {
        Machine = machine;
        DisableCredit = disableCredit;
        Period = Period.DAY;
        PeriodUnit = 1;
        ContinueRunning = machine.ContinueRunning;
    }
}
