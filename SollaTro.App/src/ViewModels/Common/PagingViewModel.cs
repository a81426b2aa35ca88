/*
 * Drives paging for a list: it holds the current page, page size and record count, derives the
 * page count, and rebuilds a compact row of page buttons with gaps whenever any of those change.
 * Navigation through the commands or GoToPage checks the target, sets PageIndex and then calls the
 * owner's callback to reload data. Typing in the page box is debounced: each edit cancels the
 * pending jump, and after 500 ms the text is parsed and navigated to.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.Common;

public sealed partial class PagingViewModel : ObservableObject
{
    private static readonly TimeSpan GoToPageDebounce = TimeSpan.FromMilliseconds(500);

    private readonly Func<Task> _onPageChanged;
    private CancellationTokenSource? _goToPageDebounceCts;
    /// <summary>
    /// Set while the code itself writes GoToPageText, so OnGoToPageTextChanged ignores that write
    /// instead of scheduling a jump.
    /// </summary>
    private bool _syncingGoToPageText;

    public static IReadOnlyList<int> PageSizeOptions { get; } = [20, 50, 100, 200, 500, 1000];

    /// <summary>
    /// Entries with a null number are ellipsis gaps, not clickable pages.
    /// </summary>
    public ObservableCollection<PagingPageItem> PageItems { get; } = [];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalPages))]
    [NotifyCanExecuteChangedFor(nameof(PreviousCommand))]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private int _pageIndex = 1;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalPages))]
    [NotifyCanExecuteChangedFor(nameof(PreviousCommand))]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private int _pageSize;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalPages))]
    [NotifyCanExecuteChangedFor(nameof(PreviousCommand))]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private int _totalRecords;

    /// <summary>The text in the "go to page" input. Distinct from <see cref="PageIndex"/> so the
    /// user can type without the value snapping back to the committed page mid-edit.</summary>
    [ObservableProperty]
    private string _goToPageText = "1";

    public PagingViewModel(Func<Task> onPageChanged, int pageSize = 10)
    {
        _onPageChanged = onPageChanged;
        _pageSize = pageSize;
        RefreshPageItems();
    }

    /// <summary>Computed from TotalRecords / PageSize; never negative or zero (minimum 1 page).</summary>
    public int TotalPages =>
        TotalRecords > 0 ? (int)Math.Ceiling((double)TotalRecords / PageSize) : 1;

    private void RefreshPageItems()
    {
        PageItems.Clear();
        int total = TotalPages;

        // Seven or fewer pages fit without gaps, so each page is listed.
        if (total <= 7)
        {
            for (int i = 1; i <= total; i++)
                PageItems.Add(new PagingPageItem(i, i == PageIndex));
            return;
        }

        // Example with 20 pages: PageIndex 10 gives 1 … 8 9 10 11 12 … 20; PageIndex 3 gives 1 2 3
        // 4 5 6 … 20; PageIndex 18 gives 1 … 15 16 17 18 19 20.
        bool showStartEllipsis = PageIndex >= 5;
        bool showEndEllipsis = PageIndex <= total - 4;

        int winStart;
        int winEnd;
        if (showStartEllipsis && showEndEllipsis)
        {
            winStart = PageIndex - 2;
            winEnd = PageIndex + 2;
        }
        else if (!showStartEllipsis)
        {
            winStart = 2;
            winEnd = 6;
        }
        else
        {
            winStart = total - 5;
            winEnd = total - 1;
        }

        PageItems.Add(new PagingPageItem(1, PageIndex == 1));
        if (showStartEllipsis)
            PageItems.Add(new PagingPageItem(null, false));

        for (int i = winStart; i <= winEnd; i++)
        {
            // The window can touch page 1 or the last page, which are added separately, so they
            // are skipped here to avoid duplicates.
            if (i > 1 && i < total)
                PageItems.Add(new PagingPageItem(i, i == PageIndex));
        }

        if (showEndEllipsis)
            PageItems.Add(new PagingPageItem(null, false));

        PageItems.Add(new PagingPageItem(total, PageIndex == total));
    }

    public void SetTotalRecords(int totalRecords)
    {
        TotalRecords = totalRecords;
    }

    public void Reset()
    {
        PageIndex = 1;
        TotalRecords = 0;
        // If PageIndex was already 1, OnPageIndexChanged does not run, so the box is synced
        // explicitly.
        SyncGoToPageText();
    }

    [RelayCommand(CanExecute = nameof(CanGoPrevious))]
    private Task Previous() => GoToPage(PageIndex - 1);

    private bool CanGoPrevious() => PageIndex > 1;

    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private Task Next() => GoToPage(PageIndex + 1);

    private bool CanGoNext() => PageIndex < TotalPages;

    [RelayCommand]
    private Task GoToPageNumber(int pageIndex) => GoToPage(pageIndex);

    /// <summary>Navigates to a specific page, keeping the current page size.</summary>
    public Task GoToPage(int pageIndex)
    {
        // Out-of-range or unchanged targets return without invoking the callback, so no reload
        // happens.
        if (pageIndex < 1 || pageIndex > TotalPages || pageIndex == PageIndex)
            return Task.CompletedTask;

        PageIndex = pageIndex;
        return _onPageChanged();
    }

    private void SyncGoToPageText()
    {
        // A committed page change overrides any typed jump still waiting.
        _goToPageDebounceCts?.Cancel();
        var text = PageIndex.ToString();
        if (GoToPageText == text)
            return;

        _syncingGoToPageText = true;
        GoToPageText = text;
        _syncingGoToPageText = false;
    }

    private async Task DebouncedGoToPageAsync(string text, CancellationToken ct)
    {
        try
        {
            await Task.Delay(GoToPageDebounce, ct);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        // Checked again because cancellation may land just as the delay completes.
        if (ct.IsCancellationRequested)
            return;

        if (int.TryParse(text, out int pageNumber))
            await GoToPage(pageNumber);

        // Normalizes the box to the committed page, e.g. typing 99 with 20 pages is ignored by
        // GoToPage and the text snaps back; skipped if a newer edit has already taken over.
        if (!ct.IsCancellationRequested)
            SyncGoToPageText();
    }

    partial void OnPageIndexChanged(int value)
    {
        RefreshPageItems();
        SyncGoToPageText();
    }

    partial void OnPageSizeChanged(int value)
    {
        // Changing page size navigates to page 1 with the chosen size.
        if (PageIndex != 1)
            PageIndex = 1;
        else
            SyncGoToPageText();

        // Needed when PageIndex was already 1, since then OnPageIndexChanged did not rebuild the
        // items.
        RefreshPageItems();
        _onPageChanged();
    }

    partial void OnTotalRecordsChanged(int value)
    {
        // TotalPages depends on the record count, so the buttons must be rebuilt.
        RefreshPageItems();
    }

    partial void OnGoToPageTextChanged(string value)
    {
        if (_syncingGoToPageText)
            return;

        // Each edit replaces the pending token, so only the last edit within the debounce window
        // navigates.
        _goToPageDebounceCts?.Cancel();
        var cts = new CancellationTokenSource();
        _goToPageDebounceCts = cts;
        _ = DebouncedGoToPageAsync(value, cts.Token);
    }
}
