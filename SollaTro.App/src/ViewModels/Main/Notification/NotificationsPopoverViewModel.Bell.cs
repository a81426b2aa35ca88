using System.Collections.ObjectModel;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Http;

namespace SollaTro.App.ViewModels.Main.Notification;

/// <summary>
/// The bell's popover: the user's notifications (newest first) and the unread count, reloaded when
/// the server reports a change (UserNotificationsChangedMessage). Opening, accepting or declining a
/// notification marks it read; Open also shows the section it is about.
/// </summary>
public partial class NotificationsPopoverViewModel : ViewModelBase, IRecipient<UserNotificationsChangedMessage>
{
    private readonly INotificationsManager _notifications;
    private readonly ISessionService _session;
    private readonly IServiceProvider _services;
    private int _loads;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasUnread), nameof(UnreadText))]
    private int _unreadCount;

    public NotificationsPopoverViewModel(INotificationsManager notifications, ISessionService session, IServiceProvider services)
    {
        _notifications = notifications;
        _session = session;
        _services = services;
        Notifications.CollectionChanged += (_, _) => OnPropertyChanged(nameof(IsEmpty));
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public ObservableCollection<NotificationItemViewModel> Notifications { get; } = [];

    public bool IsEmpty => Notifications.Count == 0;

    public bool HasUnread => UnreadCount > 0;

    /// <summary>The bell badge: the count, capped as "99+".</summary>
    public string UnreadText => UnreadCount > 99 ? "99+" : UnreadCount.ToString();

    public void Receive(UserNotificationsChangedMessage message) => Dispatcher.UIThread.Post(() => _ = RefreshAsync());

    /// <summary>Reloads the list; a failed request keeps what is shown. Only the latest load is applied.</summary>
    public async Task RefreshAsync()
    {
        if (!_session.IsLoggedIn)
            return;
        var load = ++_loads;
        IsLoading = true;
        var request = new NotificationsViewRequest { AccessToken = _session.AccessToken };
        var result = await Task.Run(() => _notifications.NotificationsView(request));
        if (load != _loads)
            return;
        IsLoading = false;
        if (result.Result != ExecutionResult.Status.Success)
            return;
        var page = NotificationListParser.Parse(result.Data as string);
        Notifications.Clear();
        foreach (var item in page.Items.OrderByDescending(x => x.CreatedAt))
            Notifications.Add(new NotificationItemViewModel(item));
        UnreadCount = page.UnseenCount;
    }

    /// <summary>Empties the list, e.g. when another user signs in.</summary>
    public void Clear()
    {
        _loads++;
        IsLoading = false;
        Notifications.Clear();
        UnreadCount = 0;
    }

    /// <summary>Marks one notification read on the server, then reloads.</summary>
    public async Task MarkReadAsync(NotificationItemViewModel item)
    {
        // NotificationsMarkStatus is on NotificationsManager only, not on INotificationsManager.
        if (item.IsRead || _notifications is not NotificationsManager manager)
            return;
        var request = new NotificationsMarkStatusRequest { Id = item.Id, AccessToken = _session.AccessToken };
        await Task.Run(() => manager.NotificationsMarkStatus(request));
        await RefreshAsync();
    }

    [RelayCommand]
    public async Task MarkAllRead()
    {
        var request = new NotificationsMarkAllReadRequest { AccessToken = _session.AccessToken };
        await Task.Run(() => _notifications.NotificationsMarkAllRead(request));
        await RefreshAsync();
    }

    [RelayCommand]
    private async Task Open(NotificationItemViewModel item)
    {
        WeakReferenceMessenger.Default.Send(new CloseNotificationsPopoverMessage());
        if (item.TargetMenuKey is { } key)
            _services.GetRequiredService<IMainNavigator>().ShowTab(key);
        if (!string.IsNullOrEmpty(item.Dto.TransactionCode))
            OnOpenInvoice(item.Dto.TransactionCode);
        await MarkReadAsync(item);
    }

    /// <summary>
    /// Shows the invoice of a transaction notification in the recharge history; written in
    /// ViewModels/Main/Recharge/NotificationsPopoverViewModel.Recharge.cs, which builds with the
    /// recharge view models.
    /// </summary>
    partial void OnOpenInvoice(string transactionCode);

    [RelayCommand]
    private async Task Accept(NotificationItemViewModel item)
    {
        WeakReferenceMessenger.Default.Send(new CloseNotificationsPopoverMessage());
        _services.GetRequiredService<IMainNavigator>().ShowTab("machines");
        await MarkReadAsync(item);
    }

    [RelayCommand]
    private Task Decline(NotificationItemViewModel item) => MarkReadAsync(item);

    #region Methods

    /// <summary>
    /// Convert DateTime to relative time string (e.g. "2 seconds ago")
    /// </summary>
    private string ConvertToRelativeTime(DateTime dateTime, string? locale)
    {
        // Extract base language code from full locale
        var shortLocale = (locale ?? "").Split('_')[0].ToLower() switch
        {
            "ko" => "ko",
            "ja" => "ja",
            _ => "en"
        };

        // Convert input to local time
        var date = dateTime.ToLocalTime();

        // Current local time
        var now = DateTime.Now;

        // Total time difference
        var diff = now - date;

        // Calculate time difference components
        var seconds = (int)diff.TotalSeconds;
        // Each unit is truncated toward zero, and months and years use fixed 30- and 365-day
        // lengths. For example, 10 days gives weeks 1 ("1 week ago"), 45 days gives months 1 ("1
        // month ago"), and 400 days gives months 13 and years 1 ("1 year ago"). The locale is
        // reduced to its part before "_", so "ko_KR" becomes "ko", and a null or unlisted locale
        // falls back to English.
        var minutes = (int)diff.TotalMinutes;
        var hours = (int)diff.TotalHours;
        var days = (int)diff.TotalDays;
        var weeks = (int)(diff.TotalDays / 7);
        var months = (int)(diff.TotalDays / 30);
        var years = (int)(diff.TotalDays / 365);

        // Return "just now" for very recent times
        if (seconds < 60)
        {
            // A timestamp ahead of the local clock gives a negative difference, which is below 60
            // and also lands here.
            return shortLocale switch
            {
                "ko" => "방금 전",
                "ja" => "たった今",
                _ => "just now"
            };
        }

        // Select unit, value, and localized suffix based on scale
        var (unit, count) = seconds switch
        {
            _ when minutes < 60 => (shortLocale switch
            {
                "ko" => "분",
                "ja" => "分",
                _ => (minutes == 1 ? "minute" : "minutes")
            }, minutes),

            _ when hours < 24 => (shortLocale switch
            {
                "ko" => "시간",
                "ja" => "時間",
                _ => (hours == 1 ? "hour" : "hours")
            }, hours),

            _ when days < 7 => (shortLocale switch
            {
                "ko" => "일",
                "ja" => "日",
                _ => (days == 1 ? "day" : "days")
            }, days),

            _ when weeks < 4 => (shortLocale switch
            {
                "ko" => "주",
                "ja" => "週",
                _ => (weeks == 1 ? "week" : "weeks")
            }, weeks),

            _ when months < 12 => (shortLocale switch
            {
                "ko" => "개월",
                "ja" => "か月",
                _ => (months == 1 ? "month" : "months")
            }, months),

            _ => (shortLocale switch
            {
                "ko" => "년",
                "ja" => "ヶ月",
                _ => (years == 1 ? "year" : "years")
            }, years),
        };

        // Format final string based on locale
        return shortLocale switch
        {
            "ko" => $"{count}{unit} 전",
            "ja" => $"{count}{unit}前",
            _ => $"{count} {unit} ago"
        };
    }

    #endregion
}
