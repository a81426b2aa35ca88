/*
 * OnePay sub-methods; NotSet 0 is the default, then ApplePay 1 and VietQrPay 2.
 */
namespace SollaTro.Core.Enums.Rental.Transaction;

public enum OnePaySubMethod
{
    NotSet = 0,
    ApplePay = 1,
    VietQrPay = 2
}
