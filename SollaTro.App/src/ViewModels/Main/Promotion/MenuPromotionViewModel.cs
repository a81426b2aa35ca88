using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Recharge;

namespace SollaTro.App.ViewModels.Main.Promotion;

/// <summary>
/// Представляет вкладки меню промоакций (акции / партнерская программа).
/// </summary>
public class MenuPromotionViewModel : ViewModelBase, ITabLifecycle
{
	/// <summary>
	/// Requires LocalizationService to be set; a null service fails on the first lookup.
	/// </summary>
	public string this[string key] => this.LocalizationService![key];

	private ILocalizationService? LocalizationService { get; }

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
				this.OnPropertyChanged(nameof(this.IsCouponTab));
				this.OnTabActivated();
			}
		}
	}

	/// <summary>The tab by name (EarnMorePointViewModel opens the promotions tab through it).</summary>
	public PromotionTab SelectedTab { get => (PromotionTab)this.SelectedTabIndex; set => this.SelectedTabIndex = (int)value; }

	public bool IsPromotionTab => this.selectedTabIndex == 0;

	/// <summary>
	/// Вкладка «Партнерская программа».
	/// </summary>
	public bool IsAffiliateTab => this.selectedTabIndex == 1;

	public bool IsCouponTab => this.selectedTabIndex == 2;

	/// <summary>
	/// Вкладка «Акции».
	/// </summary>
	public CouponVoucher2026ViewModel Promotion { get; }

	/// <summary>
	/// Вкладка «Партнерская программа».
	/// </summary>
	public AffiliateViewModel Affiliate { get; }

	public CouponViewModel Coupon { get; }

	public MenuPromotionViewModel(ILocalizationService? localizationService, CouponVoucher2026ViewModel promotion, AffiliateViewModel affiliate, CouponViewModel coupon)
	{
		this.LocalizationService = localizationService;
		this.Promotion = promotion;
		this.Affiliate = affiliate;
		this.Coupon = coupon;
	}

	/// <summary>Each tab loads when it is shown.</summary>
	public void OnTabActivated() => _ = this.selectedTabIndex switch
	{
		0 => this.Promotion.LoadAsync(),
		1 => this.Affiliate.LoadAsync(),
		_ => this.Coupon.LoadHistoryAsync(),
	};
}
