namespace SollaTro.App.ViewModels.Common;

/// <summary>One rendered paging button.</summary>
/// <param name="PageNumber">The page number to show, or <see langword="null"/> for an ellipsis ("…") that isn't a real page.</param>
/// <param name="IsCurrent">True for the page button matching the current page.</param>
public sealed record PagingPageItem(int? PageNumber, bool IsCurrent = false);
