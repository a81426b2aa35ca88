namespace TalbeMex.Core;

/// <summary>
/// Billing period. Not ordered by length (Hour is 0, ThreeHour is 5): append only.
/// </summary>
public enum BillingPeriod
{
    Hour,
    Week,
    Month,
    Day,
    SixHour,
    ThreeHour,
}
