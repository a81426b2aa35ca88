/*
 * Keeps a Socket.IO connection to the desktop API and turns its server events into messenger
 * messages. ConnectAsync stores the user id and then connects. The OnConnected handler emits
 * "login" with that id on every connect and automatic reconnect, so the id must be set first.
 * Per-user events are dropped unless their id equals the stored one. Connect, disconnect and login
 * failures are logged as warnings rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Entity.Application;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient;

namespace SollaTro.App.Services.SocketIo;

public sealed class SocketIoService : ISocketIoService
{
    private readonly SocketIO _client;
    private readonly ILogger<SocketIoService> _logger;
    private readonly IMessenger _messenger;
    public bool IsConnected => _client.Connected;
    /// <summary>
    /// Empty until ConnectAsync runs; the login emit and the per-user event filters read it.
    /// </summary>
    private string _userId = string.Empty;
    /// <summary>
    /// With no messenger passed in, messages go to WeakReferenceMessenger.Default, so recipients
    /// must be registered on that default instance.
    /// </summary>
    public SocketIoService(ILogger<SocketIoService> logger, IMessenger? messenger = null)
    {
        _logger = logger;
        _messenger = messenger ?? WeakReferenceMessenger.Default;
        _client = new SocketIO(talbeMexHost.AppDesktopApi, new SocketIOOptions
        {
            Reconnection = true,
            ConnectionTimeout = TimeSpan.FromSeconds(20),
            // Always retry, also when the first connect attempt fails.
            ReconnectionAttempts = int.MaxValue,
            ReconnectionDelay = 1000,
            ReconnectionDelayMax = 5000
        });

        // (Re)register the desktop on every connect, including automatic reconnects.
        _client.OnConnected += async (_, _) =>
        {
            try
            {
                await _client.EmitAsync("login", _userId);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "SocketIO: failed to emit login after connect");
            }
        };

        _client.On("talbemex.drive", response =>
        {
            try
            {
                var entity = response.GetValue<SocketMessageEntity>();

                // A null entity gives a null clientId, which never equals the non-null _userId, so
                // the method returns before the dereferences below.
                if (entity?.clientId != _userId) return;

                if (entity.cmdName != "TransferWithImage" || entity.data is null) return;

                // The untyped data payload is turned back into JSON text and deserialized into the
                // typed transfer object; only results that carry a Message are forwarded.
                var data = JsonConvert.DeserializeObject<EventTransferWithImageObject>(entity.data.ToString()!);

                if (data?.Message is not null)
                    _messenger.Send(new TransferWithImageProgressMessage(data));
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "SocketIO: failed to handle talbemex.drive");
            }
        });

        _client.On("server_report_broadcast", response =>
        {
            try
            {
                var statuses = response.GetValue<List<EventServerStatusEntity>>();
                // Null or empty status lists are not forwarded.
                if (statuses is { Count: > 0 })
                    _messenger.Send(new DashboardServerStatusMessage(statuses));
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "SocketIO: failed to handle server_report_broadcast");
            }
        });

        _client.On("banner_update", _ =>
        {
            _messenger.Send(new DashboardBannerUpdatedMessage());
        });

        _client.On("transaction_changed", response =>
        {
            try
            {
                var data = response.GetValue<EventTransactionChangedEntity>();
                // A null payload gives a null UserId, which never matches, so nothing is sent;
                // billing_created below follows the same rule and sends the same message.
                if (data?.UserId == _userId)
                    _messenger.Send(new UserBalanceChangedMessage());
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "SocketIO: failed to handle transaction_changed");
            }
        });

        _client.On("billing_created", response =>
        {
            try
            {
                var data = response.GetValue<EventBillingCreatedEntity>();
                if (data?.UserId == _userId)
                    _messenger.Send(new UserBalanceChangedMessage());
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "SocketIO: failed to handle billing_created");
            }
        });
    }

    public async Task ConnectAsync(string userId)
    {
        // Stored before connecting so that the OnConnected login emit sends this id; later
        // automatic reconnects reuse it until the next call.
        _userId = userId;
        try
        {
            await _client.ConnectAsync();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "SocketIO: failed to connect");
        }
    }

    public async Task DisconnectAsync()
    {
        try
        {
            await _client.DisconnectAsync();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "SocketIO: failed to disconnect");
        }
    }
}
