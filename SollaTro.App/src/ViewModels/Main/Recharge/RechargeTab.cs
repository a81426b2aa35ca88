/*
 * Lists the recharge page's four tabs; their implicit numbers follow declaration order.
 */
namespace SollaTro.App.ViewModels.Main.Recharge;

public enum RechargeTab
{
    PaymentGateway,
    History,
    Coupon,
    Affiliate,
}
