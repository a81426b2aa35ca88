/*
 * Takes the first bound value and, when it is a NotificationId, turns it into an icon resource
 * key. It then looks that key up in the application resources for the current theme variant. Any
 * other input gets the promotion icon key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using SollaTro.Core.Enums.Notifications;

namespace SollaTro.App.Converters;

/// <summary>
/// Resolves a <see cref="NotificationId"/> to its matching Avalonia pack-icon resource,
/// falling back to the generic curated-notification icon for unknown ids.
/// </summary>
public sealed class NotificationIdToIconConverter : IMultiValueConverter
{
    public static readonly NotificationIdToIconConverter Instance = new();

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        try
        {
            object? raw = values.Count > 0 ? values[0] : null;
            var key = raw is NotificationId id
                ? id switch
                {
                    NotificationId.TRANSACTION          => "IconNotificationTransaction",
                    NotificationId.BILLING_SHUTDOWN     => "IconNotificationBillingShutdown",
                    NotificationId.MACHINE_IS_RUNNING   => "IconNotificationMachineRunning",
                    _                                   => "IconNotificationPromotion"
                }
                : "IconNotificationPromotion";
            // Returns null when there is no running application or the key has no resource for the
            // active theme variant, so the bound target shows no icon.
            return Application.Current is { } app
                && app.TryGetResource(key, app.ActualThemeVariant, out var icon) ? icon : null;
        }
        catch
        {
            // Any exception thrown by the lookup also yields null, so it never reaches the
            // binding.
            return null;
        }
    }
}
