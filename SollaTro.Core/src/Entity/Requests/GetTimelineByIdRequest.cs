/*
 * Paging, sorting and filter options for a ticket's timeline; every field is nullable, so each may
 * be omitted.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class GetTimelineByIdRequest : BaseRequest
    {
        public int? MaxResultCount { get; set; }
        public int? SkipCount { get; set; }
        public string? Sorting { get; set; }  
        public string? Filter { get; set; }
        public int? TicketId { get; set; }
    }
}
