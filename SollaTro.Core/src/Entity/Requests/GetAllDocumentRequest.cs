/*
 * Paged document listing using max result and skip counts, sorting, a filter text, and optional
 * status, team and type filters.
 */
namespace SollaTro.Core.Entity.Requests;

public class GetAllDocumentRequest : BaseRequest
{
    public int? MaxResultCount { get; set; }
    public int? SkipCount { get; set; }
    public string? Sorting { get; set; }
    public string? Filter { get; set; }
    public int? FilterStatus { get; set; }
    public int? TeamId { get; set; }
    public int? TypeObject { get; set; }
}
