/*
 * Loads the user's extra-service history through IExtraServiceManager and shows one page of it,
 * keeping either requests or issue reports depending on Kind. LoadAsync is the one load path: tab
 * activation, the refresh command and a change of sort all run it, and it is handed to Paging as
 * its load callback. Each load rebuilds Items from the reply and cuts the page out of the filtered
 * list locally. Paging.TotalRecords is then set from that filtered list.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Common;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental.ExtraService;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.ExtraService;

/// <summary>
/// The extra-service history: the user's requests (Requests) or issue reports (Reports, service
/// type 8), sorted, as a list or as cards.
/// </summary>
public sealed partial class ServiceHistoryViewModel : ViewModelBase, ITabLifecycle
{
    /// <summary>The service type of an issue report (ReportIssueDialog sends 8).</summary>
    private const int ReportIssueType = 8;

    private readonly IExtraServiceManager _extraServices;
    private readonly ISessionService _session;
    private readonly IClipboardService _clipboard;

    /// <summary>
    /// Also raises IsEmpty, so the empty state stays hidden while a load is still running.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsEmpty))]
    private bool _isRefreshing;

    /// <summary>
    /// IsListView is the inverse of this one field, so the list and grid toggles can never both be
    /// on.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsListView))]
    private bool _isGridView;

    [ObservableProperty] private Option? _selectedSortOption;
    [ObservableProperty] private Option? _selectedPageSize;
    [ObservableProperty] private ServiceHistoryKind _kind;

    public ServiceHistoryViewModel(IExtraServiceManager extraServices, ISessionService session, IClipboardService clipboard)
    {
        _extraServices = extraServices;
        _session = session;
        _clipboard = clipboard;
        // Each option holds the value sent as DirectionSort and a localization key for its label;
        // the first, newest first, is the default.
        SortOptions = [new("DESC", "ExtraService.History.SortNewest"), new("ASC", "ExtraService.History.SortOldest")];
        // Page-size options mirror PagingViewModel.PageSizeOptions, using the number's text as
        // both the value and the label key.
        PageSizes = PagingViewModel.PageSizeOptions.Select(size => new Option(size.ToString(), size.ToString())).ToList();
        // The backing fields are set directly, so the change handlers do not fire; both handlers
        // use Paging, which does not exist yet at this point.
        _selectedSortOption = SortOptions[0];
        _selectedPageSize = PageSizes[0];
        // Paging starts at the same size as the first page-size option and gets LoadAsync to
        // reload pages.
        Paging = new PagingViewModel(LoadAsync, PagingViewModel.PageSizeOptions[0]);
    }

    public sealed record Option(string Value, string LabelKey)
    {
        public string Label => LocalizationService.Instance?[LabelKey] ?? LabelKey;
    }

    public IReadOnlyList<Option> SortOptions { get; }
    public IReadOnlyList<Option> PageSizes { get; }
    public ObservableCollection<ServiceHistoryItemViewModel> Items { get; } = [];
    public PagingViewModel Paging { get; }

    public bool IsListView
    {
        get => !IsGridView;
        set => IsGridView = !value;
    }

    public bool IsEmpty => Items.Count == 0 && !IsRefreshing;
    public bool ShowDateAndAmount => true;
    public bool ShowTypeAndStatus => true;
    /// <summary>
    /// Only requests show a package name; OnKindChanged raises this because it is computed from
    /// Kind.
    /// </summary>
    public bool ShowServiceName => Kind == ServiceHistoryKind.Requests;
    public bool ShowServiceType => true;

    public void OnTabActivated() => _ = LoadAsync();

    partial void OnSelectedSortOptionChanged(Option? value) => _ = LoadAsync();

    partial void OnSelectedPageSizeChanged(Option? value)
    {
        // The value always holds a number taken from PageSizeOptions; a null selection leaves the
        // page size as it was.
        if (value is not null)
            Paging.PageSize = int.Parse(value.Value);
    }

    partial void OnKindChanged(ServiceHistoryKind value) => OnPropertyChanged(nameof(ShowServiceName));

    [RelayCommand]
    private Task RefreshHistoryAsync() => LoadAsync();

    public async Task LoadAsync()
    {
        // The session generation is taken before the call, so a reply that arrives after the
        // session has changed is dropped instead of filling the list.
        var generation = _session.Generation;
        IsRefreshing = true;
        try
        {
            // Paging counts pages from one, but the request sends them from zero; for example,
            // page 2 is sent as 1.
            var request = new ExtraServiceHistoryViewRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                PageIndex = Paging.PageIndex - 1,
                PageSize = Paging.PageSize,
                DirectionSort = SelectedSortOption?.Value ?? "DESC",
                Status = ExtraServiceStatus.ALL,
            };
            // The manager call runs on the thread pool, so the UI thread stays free while it
            // waits.
            var result = await Task.Run(() => _extraServices.ExtraServiceHistoryView(request));
            // A stale session, or a reply without a data page, leaves Items as they were;
            // IsRefreshing is still reset in finally.
            if (!_session.IsCurrent(generation) || TryDeserialize<GetExtraServiceHistoryViewResponse>(ExtractApiJson(result))?.Data is not { } page)
                return;
            Items.Clear();
            // The whole history comes back (the request carries no page): the page is cut here,
            // and the total counts only this kind.
            var kind = (page.Data ?? []).Where(item => (item.ExtraServiceId == ReportIssueType) == (Kind == ServiceHistoryKind.Reports)).ToList();
            // An item is kept when "its ExtraServiceId is 8" matches "Kind is Reports". For
            // example, page 3 with size 10 skips 20 kept items and takes up to the next 10.
            foreach (var item in kind.Skip((Paging.PageIndex - 1) * Paging.PageSize).Take(Paging.PageSize))
                Items.Add(new ServiceHistoryItemViewModel(item));
            Paging.TotalRecords = kind.Count;
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    private async Task CopyIdAsync(string? id)
    {
        // A null or empty id is ignored, so nothing is written to the clipboard.
        if (!string.IsNullOrEmpty(id))
            await _clipboard.SetTextAsync(id);
    }
}
