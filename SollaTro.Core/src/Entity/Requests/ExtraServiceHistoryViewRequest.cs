/*
 * Paged, searchable and sortable request for extra-service history, filtered by one
 * ExtraServiceStatus value.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Enums.Rental.ExtraService;

namespace SollaTro.Core.Entity.Requests;

public class ExtraServiceHistoryViewRequest : BaseRequest
{
    public string? QuerySearch { get; set; }

    public int PageIndex { get; set; }

    public int PageSize { get; set; }

    public string? OrderBy { get; set; }

    public string? DirectionSort { get; set; }
    public ExtraServiceStatus Status { get; set; }
}
