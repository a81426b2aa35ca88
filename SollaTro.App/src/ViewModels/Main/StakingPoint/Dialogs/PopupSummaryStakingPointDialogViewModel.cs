using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.Main.StakingPoint.Dialogs;

/// <summary>The summary shown before a stake: amount, period and the reward its yearly rate gives. True confirms.</summary>
public sealed partial class PopupSummaryStakingPointDialogViewModel : DialogViewModelBase<bool>
{
    [ObservableProperty] private bool _isNotesExpanded;

    public PopupSummaryStakingPointDialogViewModel(decimal amount, string packageName, int months, double yearlyRate)
    {
        Amount = amount;
        PackageName = packageName;
        LockDays = months * 30;
        TotalReward = amount * (decimal)yearlyRate / 100 * months / 12;
        DailyReward = LockDays > 0 ? TotalReward / LockDays : 0;
    }

    /// <summary>A press beside the card goes back without staking (the close icon is a blank placeholder).</summary>
    public override bool CanLightDismiss => true;

    public decimal Amount { get; }

    public string PackageName { get; }

    public int LockDays { get; }

    public decimal DailyReward { get; }

    public decimal TotalReward { get; }

    [RelayCommand]
    private void Close() => Close(false);

    [RelayCommand]
    private void Confirm() => Close(true);
}
