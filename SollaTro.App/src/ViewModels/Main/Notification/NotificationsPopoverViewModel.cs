using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Assets.Controls.Notification;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Dto.Rental;
using SollaTro.Core.Dto.Ticket;
using SollaTro.Core.Enums.Notifications;
using SollaTro.Core.Interfaces.Services.Authentication;
using SollaTro.Core.Interfaces.Services.Rental;

namespace SollaTro.App.ViewModels.Main.Notification;

public partial class NotificationsPopoverViewModel : ViewModelBase
{
    #region Private Field

    // Mapping between notification id, resource key, and button icon
    private static readonly Dictionary<NotificationId, (string ResourceKey, string IconPath)> NotificationMapping = new()
    {
        // Promotion notification
        { NotificationId.Promotion, ("Notification.StarDot", "StarDotIcon") },

        // Billing notification
        { NotificationId.Billing, ("Notification.AlertSquareRounded", "AlertSquareRoundedIcon") },

        // Invoice notification
        { NotificationId.Invoices, ("Notification.HorizontalDoc", "HorizontalDocIcon") },

        // Order notification
        { NotificationId.Orders, ("Notification.DocumentDownload", "DocumentDownloadIcon") },

        // Maintenance notification
        { NotificationId.Maintenance, ("Notification.AUiRadar", "AUiRadarIcon") },

        // Ticket notification
        { NotificationId.Incident, ("Notification.Ticket", "TicketIcon") },

        // History purchase
        { NotificationId.RentalWalletHistory, ("Notification.RentalWalletHistory", "RentalWalletHistoryIcon") },
    };

    #endregion

    #region Methods

    /// <summary>
    /// Parse loaded notifications and update collections
    /// </summary>
    private void RefreshState()
    {
        // Get current locale
        var currentLocale = _localization.IsServiceAvailable ? _localization.CurrentLocale : _localization.GetSetting()?.Locale;

        // Clear notifications
        this.Notifications.Clear();

        // Get all notification item
        var items = _notificationServices.LoadNotifications() ?? [];

        // Order notification
        var sorted = items.OrderByDescending(x => x.CreatedAt);

        // Notification index
        var i = 0;

        // Foreach notification item
        foreach (var item in sorted)
        {
            // Get notification id
            var id = item.NotificationId;

            // Get create at
            var createdAt = item.CreatedAt;

            // Convert to relative time
            var timeAgo = ConvertToRelativeTime(createdAt, currentLocale);

            // Calculate unread count
            if (!item.Seen)
            {
                // Unread items are counted before the mapping check, so an item with an unmapped
                // id still adds to the badge even though it is not listed.
                this.NotificationCount++;
            }

            // Try get mapping for this notification type
            if (!NotificationMapping.TryGetValue(id, out var mapping))
            {
                // Skipped items do not advance i, so listed Ids stay contiguous from 0 in
                // newest-first order. For example, if the second of three items is unmapped, the
                // listed Ids are 0 and 1.
                continue;
            }

            // Get title from localization using provided resource key
            var title = _localization[mapping.ResourceKey];

            // Build description message
            var message = $"<p>{item.ContentShow}</p><p>{timeAgo}</p>";

            // Load icon from resources with theme variant
            var icon = _windowThemeService.GetResource(mapping.IconPath);

            // Check if current notification should display button ("Check invoice").
            item.ShowButtonInvoice = id == NotificationId.Orders;

            // Check if current notification should display button ("Rate it").
            item.ShowButtonRating = id == NotificationId.RentalWalletHistory;

            // Check if current notification should display button ("To billing").
            item.ShowButtonBilling = id == NotificationId.Billing;

            // Add notification to list
            this.Notifications.Add(new NotificationItemControlViewModel
            {
                Id = i++,
                AppModel = item,
                Icon = icon,
                Title = title,
                Message = message,
            });
        }
    }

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
