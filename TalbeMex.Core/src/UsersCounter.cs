namespace TalbeMex.Core;

/// <summary>Monotonic per-user usage counters updated by job creation, start, spend, etc.</summary>
/// <remarks>Maps to SQL <c>usersCounter</c> table (schema lives outside EF migrations; accessed raw).</remarks>
public sealed class UsersCounter
{
    /// <summary>
    /// Keyed by UserId alone, with no surrogate Id or audit fields, unlike the audited models.
    /// </summary>
    public string UserId { get; set; } = string.Empty;
    public int RechargeTime { get; set; }
    public decimal RechargeTotalAmount { get; set; }
    public decimal SpentCharged { get; set; }
    public int SuspiciousBlocked { get; set; }
    /// <summary>
    /// Spent time is a long count of seconds, while recharge and block counts are int.
    /// </summary>
    public long TotalSpentTimeInSecond { get; set; }
    public decimal TotalNonRevenueAmount { get; set; }
}
