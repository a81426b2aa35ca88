/*
 * Paging input and output, where the request turns a 1-based page number into a row offset.
 */
namespace TalbeMex.Core;

public class PagingRequest
{
    public int PageIndex { get; init; } = 1;
    public int PageSize { get; init; } = 20;
    /// <summary>
    /// Page 3 of size 20 gives offset 40, and page 0 or below gives 0.
    /// </summary>
    public int Offset => Math.Max(PageIndex - 1, 0) * Math.Max(PageSize, 0);
    public string? OrderBy { get; init; }
    public string DirectionSort { get; init; } = "asc";
}

public sealed class PagingResponse<T>
{
    public required IReadOnlyList<T> Items { get; init; }
    public int TotalCount { get; init; }
    public int PageIndex { get; init; }
    public int PageSize { get; init; }
    public int PageCount => PageSize > 0 ? (int)Math.Ceiling(TotalCount / (double)PageSize) : 0;
}
