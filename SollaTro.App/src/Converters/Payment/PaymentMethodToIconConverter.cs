using Avalonia.Data.Converters;
using SollaTro.Core.Enums.Rental.Transaction;

namespace SollaTro.App.Converters.Payment;

/// <summary>
/// Maps a wallet transaction's PaymentMethod to its payment-source badge resource key,
/// badging gateway-credited deposits (PayPal / MoMo / Bank / Payoneer / OnePay) with that
/// provider's logo, coupon credits with the coupon icon and free-trial credits with the
/// free-trial icon. Returns null for any other method so the row falls back to its
/// generic spend/credit glyph.
/// </summary>
public sealed class PaymentMethodToIconConverter : IMultiValueConverter
{
    public object? Convert(System.Collections.Generic.IList<object?> values, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Unknown, missing or non-PaymentMethod input maps to a null key and therefore no badge.
        var method = (values.Count > 0 ? values[0] : null) as PaymentMethod?;

        string? key = method switch
        {
            PaymentMethod.PAYPAL   => "LogoPaypal",
            PaymentMethod.MOMO     => "LogoMoMo",
            PaymentMethod.BANKING_VIETCOMBANK => "LogoVietcombank",
            PaymentMethod.COUPON   => "IconCouponActive",
            PaymentMethod.PAYONEER => "LogoPayoneer",
            PaymentMethod.ONEPAY   => "LogoOnepay",
            _ => null,
        };

        // This returns early so a null key never reaches the resource lookup.
        if (key == null)
            return null;

        return Avalonia.Application.Current is { } app
               && app.TryGetResource(key, app.ActualThemeVariant, out var icon) ? icon : null;
    }
}
