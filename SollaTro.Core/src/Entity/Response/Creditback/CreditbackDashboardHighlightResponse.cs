/*
 * Response whose Data describes a single highlighted creditback policy. It covers rate, message,
 * start and end times, the days and time ranges that apply, the remaining duration, and the
 * highlight colors.
 */
namespace SollaTro.Core.Entity.Response.Creditback;

public class CreditbackDashboardHighlightResponse : BaseResponse
{
    public CreditbackDashboardHighlight? Data { get; set; }
}

public class CreditbackDashboardHighlight
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public decimal CreditbackRate { get; set; }
    public string? Message { get; set; }
    /// <summary>
    /// Both the start and end are nullable.
    /// </summary>
    public DateTime? StartDateTimeGmt7 { get; set; }
    public DateTime? EndDateTimeGmt7 { get; set; }
    public string? DaysOfWeek { get; set; }
    public string? Timeranges { get; set; }
    /// <summary>
    /// A plain long with no unit given by this type.
    /// </summary>
    public long DurationToEnd { get; set; }
    public string? HighlightTextColor { get; set; }
    public string? HighlightBackgroundColor { get; set; }
}
