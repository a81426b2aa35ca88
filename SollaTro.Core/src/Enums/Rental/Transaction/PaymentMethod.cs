/*
 * Payment channels by integer code: UNKNOWN is 0, PAYPAL 1 through TESTING 11 are implicit, and
 * later members are set explicitly with gaps.
 */
namespace SollaTro.Core.Enums.Rental.Transaction;

public enum PaymentMethod
{
    UNKNOWN = 0,
    PAYPAL = 1,
    STRIPE,
    NGANLUONG,
    MOMO,
    ADYEN,
    BANKING_VIETCOMBANK,
    BTC,
    COUPON,
    AFFILIATEBONUS,
    REFUND,
    TESTING,

    BONUS = 18,
    PAYONEER = 12,
    STRIPE_MANUAL = 13,
    CASHBACK_USING_MACHINE = 14,
    PAYPAL_QR = 15,
    IN_APP_PURCHASE_IOS = 16,
    ONEPAY = 17,
    APPLE_PAY = 20,
    VIETQR = 23,
}
