/*
 * Paged comment listing for one ticket, with optional counts, sorting, filter and TicketId.
 */
namespace SollaTro.Core.Entity.Requests;

public class GetCommentByIdRequest : BaseRequest
{
    public int? MaxResultCount { get; set; }
    public int? SkipCount { get; set; }
    public string? Sorting { get; set; }
    public string? Filter { get; set; }
    public int? TicketId { get; set; }
}
