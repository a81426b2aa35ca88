/*
 * Plain holder for a page index, a page size and OutRowsNumber.
 */
#nullable disable
namespace SollaTro.Core.Common;

public class PagingItem
{
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
    public int OutRowsNumber { get; set; }
}
