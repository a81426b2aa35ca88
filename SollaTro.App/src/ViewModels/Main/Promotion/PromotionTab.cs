/*
 * Lists the promotion page's three tabs: promotion, affiliate and coupon.
 */
namespace SollaTro.App.ViewModels.Main.Promotion;

public enum PromotionTab
{
    Promotion,
    Affiliate,
    Coupon,
}
