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
	/// Requires LocalizationService to be set; a null service fails on the first lookup.
	/// </summary>
	public string this[string key] => this.LocalizationService![key];

	private int selectedTabIndex;

	/// <summary>
	/// Индекс выбранной вкладки: 0 — акции, 1 — партнерская программа.
	/// </summary>
	public int SelectedTabIndex
	{
		get => this.selectedTabIndex;
		set
		{
			// Dependent flags are notified only when the index actually changes; any value other
			// than 0 or 1 leaves both flags false.
			if (this.SetProperty(ref this.selectedTabIndex, value))
			{
				this.OnPropertyChanged(nameof(this.IsPromotionTab));
				this.OnPropertyChanged(nameof(this.IsAffiliateTab));
			}
		}
	}

	public bool IsPromotionTab => this.selectedTabIndex == 0;

	/// <summary>
	/// Вкладка «Партнерская программа».
	/// </summary>
	public bool IsAffiliateTab => this.selectedTabIndex == 1;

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
		this.Promotion = new PromotionViewModel(null, null);
		// Back and next on the promotions tab drive this page's own navigation.
		this.Promotion.BackCommand = new AsyncRelayCommand(this.GoToBackPageAsync);
		this.Promotion.NextCommand = new AsyncRelayCommand(this.GoToNextPageAsync);

		this.Affiliate = new AffiliateViewModel();
	}
}
