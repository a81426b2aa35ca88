using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Enums.Rental.ExtraService;

namespace SollaTro.App.ViewModels.Main.ExtraService.Dialogs;

/// <summary>
/// What an extra service is, before its request is written. When the server asked for a first
/// recharge, its action goes to the recharge section instead (GoToRecharge); closing gives null.
/// </summary>
public sealed partial class PopupIntroExtraServiceViewModel(ILocalizationService loc) : DialogViewModelBase<PopupIntroExtraServiceResult?>
{
    [ObservableProperty] private ExtraServiceType _type;
    [ObservableProperty] private bool _needsRecharge;

    public string Title => loc[PopupAddExtraServiceViewModel.ServiceNameKey(Type)];
    public string Description => string.Format(loc["ExtraService.Intro.Description"], Title);
    public string FirstBenefitDescription => loc["ExtraService.Intro.FirstBenefit"];
    public string SecondBenefitDescription => loc["ExtraService.Intro.SecondBenefit"];
    public string Note => loc[NeedsRecharge ? "ExtraService.Result.NoRecharge" : "ExtraService.Intro.Note"];
    public string ActionText => loc[NeedsRecharge ? "ExtraService.Intro.Recharge" : "ExtraService.Intro.Continue"];
    public bool IsActionEnabled => true;

    public void Initialize(ExtraServiceType type, bool needsRecharge)
    {
        Type = type;
        NeedsRecharge = needsRecharge;
        OnPropertyChanged(string.Empty);
    }

    [RelayCommand]
    private void Action() => Close(new PopupIntroExtraServiceResult(NeedsRecharge));

    [RelayCommand]
    private void Close() => Close(null);
}
