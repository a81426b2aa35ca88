/*
 * Describes one page-number entry: its index, whether it is shown, and an optional foreground
 * value.
 */
namespace SollaTro.Core.Entity.Application.Paging;

public class PagingMiddle
{
    public int Index { get; set; }
    public bool IsShow { get; set; }
    public string? Foreground { get; set; }
}
