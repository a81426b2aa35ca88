using System.Reflection;

namespace TalbeMex.Core;

public static class PaymentMethods
{
    // The payment methods that count as revenue, derived from the enum
    // ([CountsAsRevenue]) so a payment method's role is declared once.
    public static readonly IReadOnlyList<int> RevenueMethodIds =
        Enum.GetValues<PaymentMethod>()
            .Where(m => typeof(PaymentMethod).GetField(m.ToString())!.GetCustomAttribute<CountsAsRevenueAttribute>() != null)
            .Select(m => (int)m)
            .ToArray();
}
