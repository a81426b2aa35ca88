/*
 * Paged ticket listing using max result and skip counts, sorting, a filter text, and optional team
 * and type ids.
 */
namespace SollaTro.Core.Entity.Requests;

public class GetAllTicketRequest : BaseRequest
{
    public int? MaxResultCount { get; set; }
    public int? SkipCount { get; set; }
    public string? Sorting { get; set; }
    public string? Filter { get; set; }
    public int? TeamId { get; set; }
    public int? Type { get; set; }
}
