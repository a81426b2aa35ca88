/*
 * Paged creditback history. The response's Data holds a list of records and a paging item. Each
 * record links a bill, policy and machine to the spent and cashback amounts, the balances and a
 * list of descriptions.
 */
namespace SollaTro.Core.Entity.Response.Creditback;

public class CreditbackHistoryViewResponse : BaseResponse
{
    public CreditbackHistoryView? Data { get; set; }
}

public class CreditbackHistoryView
{
    public List<CreditbackHistory>? Data { get; set; }
    public CreditbackHistoryPageItem? PagingItem { get; set; }
}

public class CreditbackHistory
{
    public int Id { get; set; }
    public string? UserId { get; set; }
    public string? BillId { get; set; }
    public string? BillType { get; set; }
    public string? PolicyId { get; set; }
    public decimal? SpentAmount { get; set; }
    public int? DurationSeconds { get; set; }
    public decimal? PercentRate { get; set; }
    public decimal? CashbackAmount { get; set; }
    public DateTime? CreatedAt { get; set; }
    public string? MachineName { get; set; }
    public string? MachineId { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }

    /// <summary>
    /// ToLocalTime converts using the machine's time zone. A value whose Kind is Unspecified is
    /// treated as UTC, and a Local value is returned unchanged. A null StartTime stays null. These
    /// two getters have no setter and are recomputed on each read.
    /// </summary>
    public DateTime? StartTimeLocal => StartTime?.ToLocalTime();
    public DateTime? EndTimeLocal => EndTime?.ToLocalTime();
    public string? PackageName { get; set; }
    public decimal? MainBalance { get; set; }
    public decimal? ExtraBalance { get; set; }
    /// <summary>
    /// One record can hold several entries. Each gives a policy, its rate, minutes, spent amount,
    /// spent share and creditback over its own time window.
    /// </summary>
    public List<CreditbackHistoryDescription>? Description { get; set; }
}

public class CreditbackHistoryDescription
{
    public int? PolicyId { get; set; }
    public string? PolicyName { get; set; }
    public decimal? CashbackRate { get; set; }
    public int? Minutes  { get; set; }
    public decimal? Spent  { get; set; }
    public decimal? PercentSpent  { get; set; }
    public decimal? Creditback { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
}

/// <summary>
/// Paging state echoed back. It holds the total row count, the current page and size, the page
/// count, and the type, sort column and direction codes.
/// </summary>
public class CreditbackHistoryPageItem
{
    public int OutRowsNumber {get; set;}
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
    public int NumberOfPage { get; set; }
    public int Type { get; set; }
    public int OrderBy { get; set; }
    public string DirectionSort { get; set; }
}
