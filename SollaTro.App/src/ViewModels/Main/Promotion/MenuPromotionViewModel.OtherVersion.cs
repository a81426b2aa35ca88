using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Common;
using SollaTro.App.ViewModels.Main.Recharge;

namespace SollaTro.App.ViewModels.Main.Promotion;

/// <summary>
/// Представляет вкладки меню промоакций (акции / партнерская программа).
/// </summary>
public class MenuPromotionViewModel : PageViewModel
{
    /// <summary>
    /// Lookup assumes LocalizationService is not null despite the nullable constructor parameter.
    /// </summary>
    public string this[string key] => LocalizationService![key];

    private int selectedTabIndex;

    /// <summary>
    /// Индекс выбранной вкладки: 0 — акции, 1 — партнерская программа.
    /// </summary>
    public int SelectedTabIndex
    {
        get => selectedTabIndex;
        set
        {
            // SetProperty returns false for an unchanged index, so both tab flags are re-notified
            // only on real changes. Values outside 0 and 1 select neither tab.
            if (SetProperty(ref selectedTabIndex, value))
            {
                OnPropertyChanged(nameof(IsPromotionTab));
                OnPropertyChanged(nameof(IsAffiliateTab));
            }
        }
    }

    public bool IsPromotionTab => selectedTabIndex == 0;

    /// <summary>
    /// Вкладка «Партнерская программа».
    /// </summary>
    public bool IsAffiliateTab => selectedTabIndex == 1;

    /// <summary>
    /// Вкладка «Акции».
    /// </summary>
    public PromotionViewModel Promotion { get; }

    /// <summary>
    /// Вкладка «Партнерская программа».
    /// </summary>
    public AffiliateViewModel Affiliate { get; }

    public MenuPromotionViewModel(ILocalizationService? localizationService) : base(localizationService)
    {
        Promotion = new PromotionViewModel();
        // The promotions tab's back and next commands call this page's navigation.
        Promotion.BackCommand = new AsyncRelayCommand(GoToBackPageAsync);
        Promotion.NextCommand = new AsyncRelayCommand(GoToNextPageAsync);

        Affiliate = new AffiliateViewModel();
    }
}
