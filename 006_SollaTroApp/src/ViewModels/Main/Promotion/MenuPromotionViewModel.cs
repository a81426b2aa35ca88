using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.App.ViewModels.Main.Recharge;

namespace SollaTro.App.ViewModels.Main.Promotion;

/// <summary>
/// Представляет вкладки меню промоакций (акции / партнерская программа / купоны).
/// </summary>
public sealed partial class MenuPromotionViewModel : ViewModelBase, ITabLifecycle
{
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(SelectedTabIndex), nameof(IsPromotionTab), nameof(IsAffiliateTab), nameof(IsCouponTab))]
	private PromotionTab _selectedTab;

	/// <summary>
	/// Индекс выбранной вкладки: 0 — акции, 1 — партнерская программа, 2 — купоны.
	/// </summary>
	public int SelectedTabIndex
	{
		get => (int)SelectedTab;
		set => SelectedTab = (PromotionTab)value;
	}

	public bool IsPromotionTab => SelectedTab == PromotionTab.Promotion;

	public bool IsAffiliateTab => SelectedTab == PromotionTab.Affiliate;

	public bool IsCouponTab => SelectedTab == PromotionTab.Coupon;

	/// <summary>
	/// Вкладка «Акции»: coupons and vouchers to get, and the user's own.
	/// </summary>
	public CouponVoucher2026ViewModel Promotion { get; }

	/// <summary>
	/// Вкладка «Партнерская программа».
	/// </summary>
	public AffiliateViewModel Affiliate { get; }

	public CouponViewModel Coupon { get; }

	public MenuPromotionViewModel(CouponVoucher2026ViewModel promotion, AffiliateViewModel affiliate, CouponViewModel coupon)
	{
		Promotion = promotion;
		Affiliate = affiliate;
		Coupon = coupon;
	}

	public void OnTabActivated() => OnSelectedTabChanged(SelectedTab);

	/// <summary>Each tab loads when it is shown.</summary>
	partial void OnSelectedTabChanged(PromotionTab value)
	{
		switch (value)
		{
			case PromotionTab.Promotion:
				_ = Promotion.LoadAsync();
				break;
			case PromotionTab.Affiliate:
				_ = Affiliate.LoadAsync();
				break;
			case PromotionTab.Coupon:
				_ = Coupon.LoadHistoryAsync();
				break;
		}
	}
}
