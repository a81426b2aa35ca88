/*
 * An immutable view of a user's balance position with its spend rate; the remaining time and
 * estimated shutdown are nullable, so either can be absent from a snapshot.
 */
namespace TalbeMex.Core;

public sealed class LowBalanceSnapshot
{
    public string UserId { get; init; } = string.Empty;
    public decimal Balance { get; init; }
    public decimal TempMoney { get; init; }
    public decimal TempMoneyWithMinBoot { get; init; }
    public decimal RemainMoney { get; init; }
    public decimal SpentPerSecond { get; init; }
    public long? RemainTimeSeconds { get; init; }
    public DateTimeOffset? EstimatedShutdownTime { get; init; }
    public bool Warning { get; init; }
}
