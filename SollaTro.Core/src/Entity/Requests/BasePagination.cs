/*
 * Paging and search settings: a page index and size, an optional search text, and a sort column
 * and direction. It does not derive from BaseRequest, so it has no token.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Enums.Rental;
namespace SollaTro.Core.Entity.Requests;
public class BasePagination
{
    public string? QuerySearch { get; set; }

    public int PageIndex { get; set; }

    public int PageSize { get; set; }

    public string? OrderBy { get; set; }

    public string? DirectionSort { get; set; }
}
