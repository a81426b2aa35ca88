using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Platform;
using SollaTro.App.Messaging;
using SollaTro.Core.Common;
using Tmds.DBus.Protocol;

namespace SollaTro.App.Services.Notifications;

/// <summary>
/// Posts native notifications over the freedesktop.org notifications D-Bus service
/// (<c>org.freedesktop.Notifications</c>), the standard API on Linux desktops, passing the
/// <c>urgency</c> hint with each notification. <see cref="TryShowAsync"/>
/// returns <c>false</c> when there is no session bus or no notification daemon, so the
/// caller falls back to the in-app toast.
/// </summary>
public sealed class FreeDesktopNotificationService : IDesktopNotificationService, IDisposable
{
    /// <summary>Well-known name of the notification daemon on the session bus.</summary>
    private const string Service = "org.freedesktop.Notifications";

    /// <summary>Object path of the notification daemon.</summary>
    private const string ObjectPath = "/org/freedesktop/Notifications";

    /// <summary>Application name reported to the daemon.</summary>
    private const string AppName = "sollaTro";

    /// <summary>Themed icon name, resolved from the installed desktop-entry icon.</summary>
    private const string IconName = "sollatro";

    /// <summary>Expiry hint in milliseconds; <c>-1</c> would defer to the server's default.</summary>
    private const int ExpireTimeoutMs = 6000;

    private readonly SemaphoreSlim _gate = new(1, 1);
    private DBusConnection? _connection;
    private bool _unavailable;

    /// <inheritdoc />
    public async Task<bool> TryShowAsync(string message, NotificationLevel level)
    {
        // Checked before waiting on the gate, so declined calls never queue behind a pending send.
        if (_unavailable || string.IsNullOrWhiteSpace(message))
        {
            return false;
        }

        // Only one call at a time may create, use or dispose the shared connection, so two first
        // calls cannot both connect and a send cannot race a disposal.
        await _gate.WaitAsync().ConfigureAwait(false);
        try
        {
            var connection = await GetConnectionAsync().ConfigureAwait(false);
            if (connection is null)
            {
                return false;
            }

            await connection.CallMethodAsync(CreateNotifyMessage(connection, message, level))
                .ConfigureAwait(false);
            return true;
        }
        catch (DBusErrorReplyException ex) when (ex.ErrorName == "org.freedesktop.DBus.Error.ServiceUnknown")
        {
            // Connected bus, but no notification daemon — stop probing and let the toast paint.
            AppLog.Warn(typeof(FreeDesktopNotificationService),
                "No org.freedesktop.Notifications daemon on the session bus; falling back to in-app toasts.");
            // A missing daemon is treated as permanent: every later call returns false before
            // touching the gate.
            Disable();
            return false;
        }
        catch (Exception ex)
        {
            AppLog.Warn(typeof(FreeDesktopNotificationService), "Failed to post a desktop notification.", ex);
            // A generic failure drops the connection but does not disable, so the next call
            // reconnects from scratch.
            DisposeConnection();
            return false;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>Serializes a <c>Notify</c> method-call message for the daemon.</summary>
    private static MessageBuffer CreateNotifyMessage(DBusConnection connection,
        string message, NotificationLevel level)
    {
        using var writer = connection.GetMessageWriter();
        // The signature must match the write order below: s u s s s as a{sv} i.
        writer.WriteMethodCallHeader(
            destination: Service,
            path: ObjectPath,
            @interface: Service,
            member: "Notify",
            signature: "susssasa{sv}i");

        writer.WriteString(AppName);  // app_name
        // Zero asks the daemon for a new notification rather than replacing an earlier one.
        writer.WriteUInt32(0);        // replaces_id
        writer.WriteString(IconName); // app_icon
        // The summary line is the application name, and the body carries the message text.
        writer.WriteString(AppName);  // summary
        writer.WriteString(message);  // body
        writer.WriteArray(Array.Empty<string>()); // actions — none

        writer.WriteDictionary(new Dictionary<string, VariantValue>
        {
            // urgency 0 low · 1 normal · 2 critical.
            ["urgency"] = VariantValue.Byte(
                level == NotificationLevel.Error ? (byte)2 : (byte)1),
            ["desktop-entry"] = VariantValue.String(IconName)
        });
        writer.WriteInt32(ExpireTimeoutMs);

        // The message is built before the writer is disposed at the end of the method.
        return writer.CreateMessage();
    }

    /// <summary>Returns the shared session-bus connection, connecting on first use.</summary>
    private async Task<DBusConnection?> GetConnectionAsync()
    {
        if (_connection is not null)
        {
            return _connection;
        }

        var address = DBusAddress.Session;
        if (string.IsNullOrEmpty(address))
        {
            AppLog.Warn(typeof(FreeDesktopNotificationService),
                "No session D-Bus address; falling back to in-app toasts.");
            Disable();
            return null;
        }

        var connection = new DBusConnection(address);
        try
        {
            await connection.ConnectAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // The failed connection was never stored in _connection, so Disable cannot release it
            // and it is disposed here.
            connection.Dispose();
            AppLog.Warn(typeof(FreeDesktopNotificationService), "Could not connect to the session D-Bus.", ex);
            Disable();
            return null;
        }

        // Stored only after ConnectAsync succeeds, so a cached connection has always connected at
        // least once.
        _connection = connection;
        return _connection;
    }

    /// <summary>Stops probing D-Bus for the rest of the session and releases the connection.</summary>
    private void Disable()
    {
        _unavailable = true;
        DisposeConnection();
    }

    private void DisposeConnection()
    {
        _connection?.Dispose();
        _connection = null;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        DisposeConnection();
        _gate.Dispose();
    }
}
