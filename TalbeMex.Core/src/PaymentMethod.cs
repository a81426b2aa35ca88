namespace TalbeMex.Core;

/// <summary>
/// Payment methods, with the server's numbers (implicit up to Testing = 11; 19, 21 and 22 unused).
/// Money taken from the payer is marked [CountsAsRevenue]; credits, bonuses, refunds and tests are
/// not.
/// </summary>
public enum PaymentMethod
{
    Unknown = 0,
    [CountsAsRevenue] Paypal = 1,
    [CountsAsRevenue] Stripe,
    [CountsAsRevenue] NganLuong,
    [CountsAsRevenue] Momo,
    [CountsAsRevenue] Adyen,
    [CountsAsRevenue] BankingVietcombank,
    [CountsAsRevenue] Btc,
    Coupon,
    AffiliateBonus,
    Refund,
    Testing,
    [CountsAsRevenue] Payoneer = 12,
    [CountsAsRevenue] StripeManual = 13,
    CashbackUsingMachine = 14,
    [CountsAsRevenue] PaypalQr = 15,
    [CountsAsRevenue] InAppPurchaseIos = 16,
    [CountsAsRevenue] OnePay = 17,
    Bonus = 18,
    [CountsAsRevenue] ApplePay = 20,
    [CountsAsRevenue] VietQr = 23,
}
